/*
 * Turns root motion off while the invalid-tap animation state plays. On exit it restores root
 * motion, clears the card's isInTransition flag and signals that the animation is finished.
 */
using UnityEngine;
using CardGameFramework;

/// <summary>
/// Called when the tap animation finishes.
/// </summary>
public class OnFinishInvalidMoveOnTap : StateMachineBehaviour 
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		animator.applyRootMotion = false;
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		animator.applyRootMotion = true;

		// Unlike the drag case, the card is not moved back here; only its transition flag is
		// cleared.
		animator.GetComponent<CardBehaviour>().isInTransition = false;
		animator.GetComponent<CardBehaviour>().OnFinishAnimation();
	}
}
