/*
 * When the animator leaves this state, tells the same object's UIPromptBehaviour that its exit
 * animation finished.
 */
using UnityEngine;

public class OnExitPromptAnimation : StateMachineBehaviour
{
  public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
  {
    UIPromptBehaviour b = animator.GetComponent<UIPromptBehaviour>();
    b.FinishedExitAnimation();
  }
}
