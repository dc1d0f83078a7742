/*
 * Shows a prompt when a rewarded video is not ready and hides it when OK is pressed. The animator
 * starts disabled: the first event enables it so it plays from its start, and later events fire
 * the scale-in trigger. The canvas group blocks input only while the prompt is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardedVideoNotReadyPanel : MonoBehaviour
{
	public Animator animator;
	public CanvasGroup blockRaycast;
	public Button OkButton;
	#region Monobehaviour
	private void OnEnable()
	{
		animator.enabled = false;
		blockRaycast.blocksRaycasts = false;
		OkButton.onClick.AddListener(OnClickOkButton);
		AdController.RewardedVideoNotReadyEvent += AdController_RewardedVideoNotReadyEvent;
	}

	

	void OnClickOkButton()
	{
		blockRaycast.blocksRaycasts = false;
		animator.SetTrigger(AnimationHashID.TriggerScaleOut);
	}

	private void AdController_RewardedVideoNotReadyEvent()
	{
		blockRaycast.blocksRaycasts = true;
		if (animator.enabled == false)
		{
			animator.enabled = true;
		}
		else
		{
			animator.SetTrigger(AnimationHashID.TriggerScaleIn);
		}
	}
	private void OnDisable()
	{
		AdController.RewardedVideoNotReadyEvent -= AdController_RewardedVideoNotReadyEvent;
	}
	#endregion
}
