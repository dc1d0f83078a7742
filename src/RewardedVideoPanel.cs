/*
 * Offers a rewarded video when the player runs out of hints or undos. Each out-of event shows the
 * panel only if the matching count is zero, and it stores which reward OK should request. OK hides
 * the panel and runs that callback; cancel and remove-ads only hide it. The animator stays off
 * until the first prompt enables it, and later prompts use the scale-in trigger.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardedVideoPanel : MonoBehaviour {
    public Animator animator;
    public Button okButton;
    public Button cancelButton;
    public Button removeAdsButton;
    public CanvasGroup blockRaycast;

    /// <summary>
    /// Assigned by the latest prompt and never cleared, so OK repeats that prompt's reward choice.
    /// </summary>
    private System.Action OkButtonCallBack;
    #region Monobehaviour
    void OnEnable()
    {
        animator.enabled = false;
        blockRaycast.blocksRaycasts = false;
        HintController.OnOutOfHintPress += ShowHintPrompt;
        UndoController.OnOutOfUndoPress += ShowUndoPrompt;
        okButton.onClick.AddListener(OnClickOkButton);
        cancelButton.onClick.AddListener(OnClickCancelButton);
        removeAdsButton.onClick.AddListener(OnClickCancelButton);
    }

    private void OnDisable()
    {
        HintController.OnOutOfHintPress -= ShowHintPrompt;
        UndoController.OnOutOfUndoPress -= ShowUndoPrompt;
        okButton.onClick.RemoveListener(OnClickOkButton);
        cancelButton.onClick.RemoveListener(OnClickCancelButton);
        removeAdsButton.onClick.RemoveListener(OnClickCancelButton);
    }

    void OnClickOkButton()
    {
        blockRaycast.blocksRaycasts = false;
        animator.SetTrigger(AnimationHashID.TriggerScaleOut);
        if(OkButtonCallBack != null)
        {
            OkButtonCallBack();
        }
    }

    void OnClickCancelButton()
    {
        blockRaycast.blocksRaycasts = false;
        animator.SetTrigger(AnimationHashID.TriggerScaleOut);
    }
    #endregion

    void ShowHintPrompt()
    {
        ShowPrompt(CardGameFramework.CardGamelogic.HintCount);
        OkButtonCallBack = ShowHintRewardVideo;
    }

    void ShowUndoPrompt()
    {
        ShowPrompt(CardGameFramework.CardGamelogic.UndoCount);
        OkButtonCallBack = ShowUndoRewardVideo;
    }

    /// <summary>
    /// Input blocking turns on before the count check; the animation runs only when the count is
    /// zero.
    /// </summary>
    void ShowPrompt(int count)
    {
        blockRaycast.blocksRaycasts = true;
        if (count == 0)
        {
            if (animator.enabled == false)
            {
                animator.enabled = true;
            }
            else
            {
                animator.SetTrigger(AnimationHashID.TriggerScaleIn);
            }
        }
    }

    void ShowHintRewardVideo()
    {
        // The flag tells AdController which reward this is: false here for hints, true below for
        // undos.
        AdController.ShowVideoReward(false);
    }

    void ShowUndoRewardVideo()
    {
        AdController.ShowVideoReward(true);
    }

}
