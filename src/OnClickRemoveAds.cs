/*
 * On click, plays the prompt animation when the last connectivity check found no internet;
 * otherwise raises OnClickRemoveAdButton for its listeners.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class OnClickRemoveAds : MonoBehaviour, IPointerClickHandler
{
    private bool hasInternet;

    public Animator animator;
    /// <summary>
    /// Static and raised only when it has subscribers.
    /// </summary>
    public static event Action OnClickRemoveAdButton;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!AdController.hasInternet)
        {
            animator.SetTrigger(AnimationHashID.TriggerGameScreenPrompt);
            return;
        }

        if (OnClickRemoveAdButton != null)
        {
            OnClickRemoveAdButton();
        }
    }
}
