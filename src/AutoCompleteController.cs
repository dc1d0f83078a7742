using CardGameFramework;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script controls animation and registers actions for the clickButton AutoComplete Featrue
/// </summary>
public class AutoCompleteController : MonoBehaviour
{
    public Button AutoCompleteButton;

    public Animator animator;
    private bool isAutoCompleteOn = false;

    //event to tell UI the current state of autocomplete
    public static event Action<bool> OnAutoCompleteUIChangeState;

    private void OnEnable()
    {
        CardGamelogic.autoCompleteController = this;
        CardGamelogic.RestartGameEvent += CardGamelogic_DisableAutocomplete;
        OrientationController.OnChangeOrientation += ChangeAutoCompleteLayout;
    }

    private void OnDisable()
    {
        CardGamelogic.autoCompleteController = null;
        CardGamelogic.RestartGameEvent -= CardGamelogic_DisableAutocomplete;
        CardGamelogic.DrawCardEvent     -= CardGamelogic_DisableAutocomplete;
        OrientationController.OnChangeOrientation -= ChangeAutoCompleteLayout;
    }

    private void ChangeAutoCompleteLayout(ScreenOrientation orientation)
    {
        // Nothing to relayout while the button is hidden; firing a trigger here would show it.
        if (!isAutoCompleteOn)
            return;

        // Any orientation other than LandscapeLeft is treated as portrait.
        if (orientation == ScreenOrientation.LandscapeLeft)
        {
            animator.SetTrigger(AnimationHashID.TriggerAutoCompleteLandscape);
        }
        else
        {
            animator.SetTrigger(AnimationHashID.TriggerAutoCompletePortrait);
        }
    }

    /// <summary>
    /// Shared by the restart and draw-card events; does nothing if auto-complete is already off, so
    /// listeners hear false once per activation.
    /// </summary>
    private void CardGamelogic_DisableAutocomplete(CardGamelogic obj)
    {
        if (isAutoCompleteOn)
        {
            animator.SetTrigger(AnimationHashID.TriggerAutoCompleteOff);
            isAutoCompleteOn = false;
            CardGamelogic.DrawCardEvent -= CardGamelogic_DisableAutocomplete;

            // Drops every click listener, including ones other scripts registered while
            // auto-complete was on.
            AutoCompleteButton.onClick.RemoveAllListeners();

            if (OnAutoCompleteUIChangeState != null)
            {
                OnAutoCompleteUIChangeState.Invoke(false);
            }
        }
        
    }

    public void TriggerAutoCompleteButtonAnimation()
    {
        if (isAutoCompleteOn)
            return;

        // Subscribed only while auto-complete is on, so drawing a card turns it off; the handler
        // is removed again when it turns off or in OnDisable, and the early return above keeps it
        // from being added twice.
        CardGamelogic.DrawCardEvent += CardGamelogic_DisableAutocomplete;
        isAutoCompleteOn = true;

        if (OrientationController.CurrentScreenOrientation == ScreenOrientation.Portrait)
        {
            animator.SetTrigger(AnimationHashID.TriggerAutoCompletePortrait);
        }
        else
        {
            animator.SetTrigger(AnimationHashID.TriggerAutoCompleteLandscape);
        }


        if (OnAutoCompleteUIChangeState != null)
        {
            OnAutoCompleteUIChangeState.Invoke(true);
        }
    }
}
