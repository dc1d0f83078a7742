/*
 * Drives a prompt panel. Init sets the message and attaches callbacks to the buttons in order and
 * to the close button. PlayExitAnimation sets a shared animator trigger; when the exit state ends,
 * OnExitPromptAnimation calls FinishedExitAnimation, which raises OnFinishedExitAnimtionEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIPromptBehaviour : MonoBehaviour
{
  
  public Button[] buttons;
  public Button closeButton;
  public TextMeshProUGUI textUI;
  public Animator animator;

  /// <summary>
  /// The trigger hash is computed once and shared by all prompts; -1 marks it as not yet computed.
  /// </summary>
  static int TriggerPromptAnimation = -1;

  public event Action OnFinishedExitAnimtionEvent;

  void OnEnable()
  {
    if(TriggerPromptAnimation == -1)
    {
      TriggerPromptAnimation = Animator.StringToHash("TriggerPromptAnimation");
    }
  }

  public virtual void Init(string message, UnityEngine.Events.UnityAction closeButtonCallback, params UnityEngine.Events.UnityAction[] callbacks)
  {
    if (textUI == null || string.IsNullOrEmpty(message))
    {
      Debug.LogError("Text UI is null or message empty");
    }
    else 
    {
      textUI.text = message;
    }

    // Callback i goes to button i; callbacks with no matching button are logged and skipped.
    for (int i = 0; i < callbacks.Length; i++)
    {
      AssignButtonCallback(i, callbacks[i]);
    }

    if (closeButton != null)
    {
      closeButton.onClick.AddListener(closeButtonCallback);
    }

  }

  public void AssignButtonCallback(int buttonIndex,UnityEngine.Events.UnityAction callback)
  {
    if (buttons.Length <= buttonIndex)
    {
      Debug.LogError("index of out range");
      return;
    }
    buttons[buttonIndex].onClick.AddListener(callback); 
  }

  public void PlayExitAnimation()
  {
    // Without an animator the exit event is never raised, so nothing waiting on it runs.
    if (animator == null)
    {
      return;
    }
    animator.SetTrigger(TriggerPromptAnimation);
  }

  public void FinishedExitAnimation()
  {
    if (OnFinishedExitAnimtionEvent != null)
    {
       OnFinishedExitAnimtionEvent();
    }
  }
}
