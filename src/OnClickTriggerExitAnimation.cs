/*
 * On click, gives myPanel the state to switch to and starts the panel's exit animation. The state
 * itself changes only when the panel's ChaneUIState is called.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OnClickTriggerExitAnimation : MonoBehaviour, IPointerClickHandler {

    public UIPanel myPanel;
    public UIState ChangeToState;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (myPanel == null)
        {
            Debug.LogError("Missing UIPanel on " + name);
            return;
        }

        myPanel.SetNextUIState(ChangeToState);
        Animator animator = myPanel.GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger(AnimationHashID.TriggerExitAnimation);
        }
    }
}
