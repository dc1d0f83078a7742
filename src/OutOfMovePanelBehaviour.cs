/*
 * In Classic mode, checks after each card moved to a pile whether any move remains. If none does,
 * it shows OutOfMoveUI after four seconds unless an undo cancels it first. The OK button hides the
 * panel, and each enable hands HintController a static reference to this panel.
 */
using System.Collections.Generic;
using System.Linq;
using CardGameFramework;
using UnityEngine;
using UnityEngine.UI;

public class OutOfMovePanelBehaviour : MonoBehaviour
{
	public GameObject OutOfMoveUI;
	public Button OkButton;

    private List <CardBehaviour> cardsCanMove;

    private void OnEnable()
	{
		OutOfMoveUI.SetActive(false);
		OkButton.onClick.AddListener(DisableOutOfMoveUI);
		if (GameModeManager.currentGameMode == GameModeManager.GameMode.Classic)
		{
			cardsCanMove = new List<CardBehaviour> ();
			UndoController.OnPressUndoEvent += CancelDisplayOutOfMoveUI;
			CardGamelogic.CardMovedToPileEvent += CheckValidMove;
		}
		HintController.outOfMovePanel = this;
	}

    private void OnDisable()
    {
        OkButton.onClick.RemoveListener(DisableOutOfMoveUI);
        if (GameModeManager.currentGameMode == GameModeManager.GameMode.Classic)
        {
            CardGamelogic.CardMovedToPileEvent -= CheckValidMove;
            UndoController.OnPressUndoEvent -= CancelDisplayOutOfMoveUI;
        }
    }

    void CancelDisplayOutOfMoveUI(CardMove obj)
	{
		CancelInvoke ();
	}

	void CheckValidMove(CardGamelogic gamelogic)
	{
		bool tempCardAdded = false;
		// The newest drawn card is added to the table list only for this check, so it counts as a
		// movable card. It is taken out again afterwards.
		if(gamelogic.DrawnCards.Count > 0)
		{
			tempCardAdded = true;
			gamelogic.CardsOnTable.Add(gamelogic.DrawnCards.Last());
		}

		cardsCanMove.Clear ();
		bool ret = gamelogic.CheckCardCanMove(gamelogic.CardsOnTable, ref cardsCanMove);
		if(!ret)
		{
			// The method is invoked by name, so the string must match it. CancelInvoke in the undo
			// handler and in EnableOutOfMoveUI drops any pending call.
			Invoke ("EnableOutOfMoveUI", 4f);
		}
		if(tempCardAdded)
		{
			gamelogic.CardsOnTable.Remove(gamelogic.CardsOnTable.Last());
		}
		
	}

	public void DisableOutOfMoveUI()
	{
		OutOfMoveUI.SetActive(false);
	}

	public void EnableOutOfMoveUI()
	{
		CancelInvoke ();
		OutOfMoveUI.SetActive(true);
	}
}
