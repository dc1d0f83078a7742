/*
 * Holds the state a panel should switch to and applies it through the main UIManager when
 * ChaneUIState is called.
 */
using UnityEngine;
[RequireComponent(typeof(Animator))]
public class UIPanel : MonoBehaviour {

    private UIState nextUIState;
    /// <summary>
    /// Until SetNextUIState has run, ChaneUIState does nothing.
    /// </summary>
    private bool isSet = false;

    public void SetNextUIState(UIState newState)
    {
        isSet = true;
        nextUIState = newState;
    }

    public void ChaneUIState()
    {
        if(isSet)
        {
            UIManager.Instance.ChangeState(nextUIState);
        }
    }

}
