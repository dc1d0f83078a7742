/*
 * Turns root motion off while the invalid-drag animation state plays. On exit it restores root
 * motion, sends the card back to its original position and then signals that the animation is
 * finished.
 */
using UnityEngine;
using CardGameFramework;

/// <summary>
/// Called when the drag animation finishes.
/// </summary>
public class OnFinishInvalidMoveOnDrag : StateMachineBehaviour
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		animator.applyRootMotion = false;
	}


	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		animator.applyRootMotion = true;
		animator.GetComponent<CardBehaviour>().MoveBackToOriginalPosition();
		animator.GetComponent<CardBehaviour>().OnFinishAnimation();
	}
}
