/*
 * Runs the hint buttons. Each press plays a sound, raises OnHintButtonPress and starts a sequence.
 * The sequence either spends a hint and runs the game logic's hint display, or, with no hints
 * left, raises OnOutOfHintPress when online and plays a prompt animation when offline. OnEnable
 * sets unlimited hints when ads are off, fills the counters from saved data or the default, and
 * subscribes to counter, ad-removal and autocomplete events; OnDisable removes those
 * subscriptions. Buttons stay non-interactable while a sequence runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CardGameFramework;
using System.Linq;
using UnityEngine.UI;
using System;
using TMPro;

public class HintController : MonoBehaviour
{

    /// <summary>
    /// Raised on each press that passes the logic and card-moving checks, whether or not hints
    /// remain; GameServicesManager counts these presses.
    /// </summary>
    public static event Action OnHintButtonPress;
    /// <summary>
    /// Raised only when no hints remain and AdController reports internet; RewardedVideoPanel
    /// listens to it to offer a video.
    /// </summary>
    public static event Action OnOutOfHintPress;

    public Button[] HintButtons;

    [HideInInspector]
    public CardGamelogic gamelogic;

    public TextMeshProUGUI[] hintCountText;

    public Animator animation;

	public bool unlimitHint;
	public static OutOfMovePanelBehaviour outOfMovePanel;
	public GameObject hintButtonRoot;
	#region Monobehaviour

	void OnEnable()
    {
		if(UIManager.Instance.currentState == UIState.GAME_TUTORIAL)
		{
			EnableHintButtons(false);


		}

		PyramidTutorialLogic.hintController = this;
		// With ads off, hints become unlimited and the counters' parent objects are hidden, so no
		// count is shown.
		if (!AdController.ShowAd)
		{
			unlimitHint = true;
			for (int i = 0; i < hintCountText.Length; i++)
			{
				hintCountText[i].transform.parent.gameObject.SetActive(false);
			}
		}

		CardGamelogic.UnLimitHint = unlimitHint;
        // A saved game restores its hint count; otherwise the counters show HINT_COUNT.
        if (PlayerStateController.HasSavedData)
        {
            for (int i = 0; i < hintCountText.Length; i++)
            {
                hintCountText[i].text = PlayerStateController.m_CardGameData.HintCount.ToString();
            }
        }
        else
        {
            for (int i = 0; i < hintCountText.Length; i++)
            {
                hintCountText[i].text = CardGamelogic.HINT_COUNT.ToString();
            }
        }
        for (int i = 0; i < HintButtons.Length; i++)
        {
            HintButtons[i].onClick.AddListener(ShowHint);
        }
        CardGamelogic.IncreasementHintCounterEvent += CardGamelogic_IncreasementHintCounterEvent;
		IAPController.OnFinishPurchasedRemoveAd += IAPController_OnFinishPurchasedRemoveAd;
		AutoCompleteController.OnAutoCompleteUIChangeState += DisableHintButtonWhenAutoCompleteOn;

	}



	void OnDisable()
    {
		for (int i = 0; i < HintButtons.Length; i++)
		{
			HintButtons[i].onClick.RemoveListener(ShowHint);
		}
		PyramidTutorialLogic.hintController = null;
		CardGamelogic.IncreasementHintCounterEvent -= CardGamelogic_IncreasementHintCounterEvent;
		IAPController.OnFinishPurchasedRemoveAd -= IAPController_OnFinishPurchasedRemoveAd;
		AutoCompleteController.OnAutoCompleteUIChangeState -= DisableHintButtonWhenAutoCompleteOn;
	}

	#endregion
	
	/// <summary>
	/// Buttons stay locked while autocomplete is on.
	/// </summary>
	private void DisableHintButtonWhenAutoCompleteOn(bool isOn)
	{
		foreach (var item in HintButtons)
		{
			item.interactable = !isOn;
		}
	}

	/// <summary>
	/// Buying ad removal switches to unlimited hints immediately and hides the counters, the same
	/// as enabling with ads off.
	/// </summary>
	private void IAPController_OnFinishPurchasedRemoveAd()
	{
		unlimitHint = true;
		CardGamelogic.UnLimitHint = unlimitHint;
		for (int i = 0; i < hintCountText.Length; i++)
		{
			hintCountText[i].transform.parent.gameObject.SetActive(false);
		}
	}
	

    /// <summary>
    /// A count equal to HINT_COUNT counts up from 1; if HINT_COUNT were 3, the labels would read 1,
    /// 2, 3, a tenth of a second apart. Any other count is written at once.
    /// </summary>
    private void CardGamelogic_IncreasementHintCounterEvent(int count)
    {
        if (count == CardGamelogic.HINT_COUNT)
        {
            StartCoroutine(IncreaseHintAnimation(count));
        }
        else
        {
            for (int i = 0; i < hintCountText.Length; i++)
            {
                hintCountText[i].text = count.ToString();
            }
        }
    }

    private void ShowHint()
    {
        if (gamelogic == null)
        {
            gamelogic = FindObjectOfType<CardGamelogic>();
        }

        // Without a game logic in the scene, the press is ignored: no sound and no event.
        if (gamelogic == null)
        {
            return;
        }
        // A press during a card move only plays the out-of-move sound.
        if (gamelogic.isCardMoving)
        {
            SoundController.Instance.PlaySound(SoundController.Instance.outOfMoveButtonPressSound, 0.1f);
            return;
        }
        if (CardGamelogic.HintCount > 0)
        {
            SoundController.Instance.PlaySound(SoundController.Instance.hintSound, 0.1f);
        }
        else
        {
            SoundController.Instance.PlaySound(SoundController.Instance.outOfMoveButtonPressSound, 0.1f);
        }
        StartCoroutine(ShowHintSequence());
        if (OnHintButtonPress != null)
        {
            OnHintButtonPress();
        }
    }

    private IEnumerator IncreaseHintAnimation(int hintCount)
    {
        int currentHint = 0;
        while (currentHint < hintCount)
        {
            currentHint++;
            for (int i = 0; i < hintCountText.Length; i++)
            {
                hintCountText[i].text = currentHint.ToString();
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator ShowHintSequence()
    {
        // Buttons are disabled first and re-enabled on both exits, so repeated presses cannot
        // start overlapping sequences.
        for (int i = 0; i < HintButtons.Length; i++)
        {
            HintButtons[i].interactable = false;
        }
        if (gamelogic == null)
        {
            gamelogic = FindObjectOfType<CardGamelogic>();
        }
        if (CardGamelogic.HintCount == 0)
        {
            var hasInternet = AdController.hasInternet;
            if (hasInternet)
            {
                Debug.Log("has internet");
                if (OnOutOfHintPress != null)
                {
                    OnOutOfHintPress();

                }
            }
            else
            {
                Debug.Log("doesn't have internet");
                animation.SetTrigger(AnimationHashID.TriggerGameScreenPrompt);
            }

            for (int i = 0; i < HintButtons.Length; i++)
            {
                HintButtons[i].interactable = true;
            }
            yield break;
        }
        // The hint is spent before the game logic's sequence runs.
        CardGamelogic.HintCount--;
        bool addDrawnCard = false;

        // The top drawn card is added to the table cards only for the hint search, so the search
        // also considers it, and it is removed once the search ends.
        if (gamelogic.DrawnCards.Count > 0)
        {
            addDrawnCard = true;
            gamelogic.CardsOnTable.Add(gamelogic.DrawnCards.Last());
        }
        // Waits for the game logic's own hint coroutine to finish before restoring the table and
        // the buttons.
        yield return StartCoroutine(gamelogic.ShowHintSequence());

        if (addDrawnCard)
        {
            gamelogic.CardsOnTable.Remove(gamelogic.CardsOnTable.Last());
        }
        for (int i = 0; i < HintButtons.Length; i++)
        {
            HintButtons[i].interactable = true;
        }
    }

	/// <summary>
	/// Shows or hides the whole hint button group; OnEnable hides it during the tutorial.
	/// </summary>
	public void EnableHintButtons(bool isEnable)
	{
		if (hintButtonRoot != null)
		{
			hintButtonRoot.SetActive(isEnable);
		}
	}
}
