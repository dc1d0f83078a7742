/*
 * Keeps the list of undoable moves for the current game and undoes them last-first from the undo
 * buttons. A press is ignored while cards are moving. Otherwise the buttons are locked and the
 * undo count is checked: at zero it raises OnOutOfUndoPress when online or plays a prompt
 * animation when offline. With count left, it runs the last move's UndoMove coroutine and removes
 * the move only after that finishes. It also shows the remaining-undo counters, switching to
 * unlimited undo when ads are off or removed. LoadMoveData rebuilds moves from saved data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CardGameFramework;
using TMPro;

public class UndoController : MonoBehaviour 
{
	public static UndoController Instance;
	public static event System.Action<CardMove> OnPressUndoEvent;
	public static event System.Action OnOutOfUndoPress;
	public Button[] UndoButtons;
	public List<CardMove> MoveList = new List<CardMove>();
	public TextMeshProUGUI[] UndoCountText;
	public Animator animation;
	public bool unlimitUndo = false;

	CardGamelogic gamelogic;

	#region init
	void OnEnable()
	{
		// The most recently enabled controller becomes the shared instance.
		Instance = this;
		// A new list on each enable drops any moves held from before a disable.
		MoveList = new List<CardMove>();
		for(int i = 0; i < UndoButtons.Length; i++)
		{
			// Removed again in OnDisable, so repeated enables keep one UndoMove call per click.
			UndoButtons[i].onClick.AddListener(UndoMove);
		}

		// Without ads, undo is unlimited and the counter labels are hidden through their parent
		// objects.
		if(!AdController.ShowAd)
		{
			unlimitUndo = true;
			for(int i = 0; i < UndoCountText.Length; i++)
			{
				UndoCountText[i].transform.parent.gameObject.SetActive(false);
			}
		}
		CardGamelogic.UnLimitUndo = unlimitUndo;

		// A saved game restores its remaining undo count, and a new game shows the default
		// UNDO_COUNT.
		if(PlayerStateController.HasSavedData)
		{
			for(int i = 0; i < UndoCountText.Length; i++)
			{
				UndoCountText[i].text = PlayerStateController.m_CardGameData.UndoCount.ToString();
			}
		}
		else
		{
			for(int i = 0; i < UndoCountText.Length; i++)
			{
				UndoCountText[i].text = CardGamelogic.UNDO_COUNT.ToString();
			}
		}

		CardGamelogic.RestartGameEvent += CardGamelogic_RestartGameEvent;
		CardGamelogic.IncreasementUndoCounterEvent += CardGamelogic_IncreasementUndoCounterEvent;
		IAPController.OnFinishPurchasedRemoveAd += IAPController_OnFinishPurchasedRemoveAd;
		AutoCompleteController.OnAutoCompleteUIChangeState += DisableUndoButtonWhenAutoCompleteOn;
	}

	void OnDisable()
	{
		for(int i = 0; i < UndoButtons.Length; i++)
		{
			UndoButtons[i].onClick.RemoveListener(UndoMove);
		}
		CardGamelogic.RestartGameEvent -= CardGamelogic_RestartGameEvent;
		CardGamelogic.IncreasementUndoCounterEvent -= CardGamelogic_IncreasementUndoCounterEvent;
		IAPController.OnFinishPurchasedRemoveAd -= IAPController_OnFinishPurchasedRemoveAd;
		AutoCompleteController.OnAutoCompleteUIChangeState -= DisableUndoButtonWhenAutoCompleteOn;
	}
	#endregion
	void DisableUndoButtonWhenAutoCompleteOn(bool isOn)
	{
		foreach(var undoButton in UndoButtons)
		{
			undoButton.interactable = !isOn;
		}
	}
	void IAPController_OnFinishPurchasedRemoveAd ()
	{
		unlimitUndo = true;
		CardGamelogic.UnLimitUndo = unlimitUndo;
		for(int i = 0; i < UndoCountText.Length; i++)
		{
			UndoCountText[i].transform.parent.gameObject.SetActive(false);
		}
	}

	void CardGamelogic_IncreasementUndoCounterEvent (int count)
	{
		// Only a count equal to UNDO_COUNT is animated. For example, a count of 3 shows 1, 2, 3
		// with a 0.1 s wait after each. Any other count is written straight to every label.
		if(count == CardGamelogic.UNDO_COUNT)
		{
			StartCoroutine(IncreaseUndoCountAnimation(count));
		}
		else
		{
			for(int i = 0; i < UndoCountText.Length; i++)
			{
				UndoCountText[i].text = count.ToString();
			}
		}
	}

	IEnumerator IncreaseUndoCountAnimation(int count)
	{
		int currentUndo = 0;
		while(currentUndo < count)
		{
			currentUndo ++;
			for(int i = 0; i < UndoCountText.Length; i++)
			{
				UndoCountText[i].text = currentUndo.ToString();
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	void CardGamelogic_RestartGameEvent (CardGamelogic obj)
	{
		MoveList.Clear();
		MoveList = new List<CardMove>();
	}

	public void UndoMove()
	{
		if(gamelogic == null)
		{
			// The game logic is looked up on first use and cached. If none exists, the press does
			// nothing.
			gamelogic = FindObjectOfType<CardGamelogic>();
		}

		if(gamelogic == null)
		{
			return;
		}

		if(gamelogic.isCardMoving)
		{
			return;
		}

		// The sound only reflects whether undos remain. The sequence below still runs in both
		// cases and handles the zero count itself.
		if(CardGamelogic.UndoCount > 0)
		{
			SoundController.Instance.PlaySound(SoundController.Instance.undoSound, 0.1f);
		}
		else
		{
			SoundController.Instance.PlaySound(SoundController.Instance.outOfMoveButtonPressSound, 0.1f);
		}

		StartCoroutine(StartUndoSequence());	
	}

	IEnumerator StartUndoSequence()
	{
		// The buttons stay locked until the undo finishes, so a second press cannot start another
		// sequence meanwhile.
		for(int i = 0; i < UndoButtons.Length; i++)
        {
            UndoButtons[i].interactable = false;
        }
		// With no recorded moves, nothing is undone, no count is spent and the buttons are
		// unlocked again.
		if(MoveList != null && MoveList.Count > 0)
		{
			// At zero, no move is undone. The buttons are unlocked before leaving, because the
			// unlock at the end is skipped.
			if(CardGamelogic.UndoCount == 0)
			{
				bool hasInternet = AdController.hasInternet;
				if(hasInternet)
				{
					Debug.Log ("has internet");
					if(OnOutOfUndoPress != null)
					{
						OnOutOfUndoPress();
					}
				}
				else
				{
					Debug.Log ("doesn't have internet");
					animation.SetTrigger(AnimationHashID.TriggerGameScreenPrompt);
				}
				for(int i = 0; i < UndoButtons.Length; i++)
		        {
		            UndoButtons[i].interactable = true;
		        }
		        yield break;
			}
			
			// The count is spent and OnPressUndoEvent sees the move before its undo animation
			// runs.
			CardGamelogic.UndoCount --;
			CardMove lastMove = MoveList.Last();
			if(OnPressUndoEvent != null)
			{
				OnPressUndoEvent(lastMove);
			}
			yield return StartCoroutine(lastMove.UndoMove());

			// The move is removed only after its undo coroutine completes.
			MoveList.Remove(lastMove);
		}

		for(int i = 0; i < UndoButtons.Length; i++)
        {
            UndoButtons[i].interactable = true;
        }
	}

	/// <summary>
	/// Appends to MoveList in saved order without clearing it. A drawn card is searched in the
	/// drawn list, then the deck, then the pile. A card found nowhere is logged and left out, so
	/// the rebuilt list can be shorter than the saved one.
	/// </summary>
	public void LoadMoveData(List<CardMoveData> data, CardGamelogic cardGameLogic)
	{
		foreach(var m_move in data)
		{
			if(m_move.MoveType == MoveType.DrawCard)
			{
				Card card = Card.GetCardFromJSON(m_move.DrawnCard);
				bool found = false;
				CardBehaviour foundCard;
				if(cardGameLogic.FindCardOnDrawnList(card, out foundCard))
				{
					MoveList.Add(new DrawnCardMove(foundCard));
				} 
				else if(cardGameLogic.FindCardOnDeck(card, out foundCard))
				{
					MoveList.Add(new DrawnCardMove(foundCard));
				}
				else if(cardGameLogic.FindCardOnPileList(card, out foundCard))
				{
					MoveList.Add(new DrawnCardMove(foundCard));
				}
				else
				{
					Debug.LogError("Couldn't find : " + card.ToString());
				}
			}
			else if(m_move.MoveType == MoveType.RefreshDeck)
			{
				MoveList.Add(new RefreshDeckMove(cardGameLogic));
			}
			else if(m_move.MoveType == MoveType.ValidGameMove)
			{
				ValidPyramidCardMove move = new ValidPyramidCardMove();
				foreach(var tiledata in m_move.pyramidValidMove)
				{
					Card m_card = Card.GetCardFromJSON(tiledata.card);
					CardBehaviour foundCard;
					List<CardBehaviour> blockedCards = new List<CardBehaviour>();

					if(cardGameLogic.FindCardOnPileList(m_card, out foundCard))
					{
						foreach(var blockedCardData in tiledata.blockedCards)
						{
							Card cardData = Card.GetCardFromJSON(blockedCardData);
							CardBehaviour m_foundCard;
							if(cardGameLogic.FindCardOnTable(cardData, out m_foundCard))
							{
								blockedCards.Add(m_foundCard);
								foundCard.BlockedCards.Add(m_foundCard);
							} else if(cardGameLogic.FindCardOnPileList(cardData, out m_foundCard)) {
								blockedCards.Add(m_foundCard);
								foundCard.BlockedCards.Add(m_foundCard);
							}
						} 
						move.AddValidCardHistory(foundCard, tiledata.moveInfo, blockedCards);
					} else {
						Debug.LogError("Couldn't find card " + m_card.ToString());
					}
				}
				MoveList.Add(move);
			}
		}
	}
}
