/*
 * When the animator leaves this state, the UI goes to the tutorial prompt until the tutorial is
 * finished, and to home after that.
 */
using UnityEngine;

public class GoToTutorialOnExit : StateMachineBehaviour
{
  public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
  {
    if (!PyramidTutorialLogic.TutorialFinish)
    {
      UIManager.Instance.ChangeState(UIState.TUTORIAL_PROMPT);
    }
    else
    {
      UIManager.Instance.ChangeState(UIState.HOME);
    }
  }
}
