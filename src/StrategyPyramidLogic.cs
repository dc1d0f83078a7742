/*
 * Deals a pyramid variant whose extra cards take layout slots 28 to 51. The cards come from the
 * deck on a new game or from saved table data, and they are scaled for the current orientation.
 * The coroutine creates each card and links it to the card before it in its group of three. For a
 * saved game it then restores the pile and the undo history, runs the deal animations, and sets
 * inactive every table card that still has blockers before raising the finish event. isCardMoving
 * stays true across the animated part.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CardGameFramework;

public class StrategyPyramidLogic : PyramidLogic 
{
	public float scaleCard = 0.7f;

	public override void DealCards()
	{
		Debug.Log("deal strategy cards");
		// StartCoroutine runs the coroutine synchronously up to its first yield, so every card is
		// created before UpdateDeckView(false) below. The UpdateDeckView(true) call comes only
		// after the animations.
		StartCoroutine(DealStrategyPyramidCards());
		UpdateDeckView (false);
	}

	IEnumerator DealStrategyPyramidCards()
	{
		if(OrientationController.CurrentScreenOrientation == ScreenOrientation.LandscapeLeft)
		{
			AssignCardsOnTable(cardGameLayout.Landscape_CardScaleMultiply * scaleCard);
		}
		else
		{
			AssignCardsOnTable(scaleCard);
		}


		// logic for blocking backward cards
		int startIndex = 28;

		List<CardBehaviour> bottomCards = new List<CardBehaviour>();

		// The link logic chains each group of three slots starting at a slot with remainder 1 mod
		// 3. For a new game: at 28 nothing links, 29 links to 28, 30 links to 29, then at 31
		// startIndex is a multiple of 3 and is only moved on, so 31 starts a new chain.
		for(int i = 28; i < 52; i++)
		{
			Card card = null;
			if(PlayerStateController.HasSavedData)
			{
				// Running out of saved table entries ends the loop early.
				if(cardIndex >= pyramidCardData.cardGameData.CardsOnTable.Count)
					break;
				CardData cardData = pyramidCardData.cardGameData.CardsOnTable[cardIndex];
				// A slot with no saved card is skipped, but startIndex still advances as if a card
				// were placed, which keeps the chain position in step with slot numbers.
				if(cardData.CardSlot != i)
				{
					if(i%3 == 0)
					{
						startIndex = i;
					}
					else if (i - startIndex == 1)
					{
						startIndex = i;
					}
					continue;
				}

				card = Card.GetCardFromJSON(cardData);
				// cardIndex is shared with the base dealing code. Each placed card advances it
				// once, and indexOnTableCards below stores the value from before the increment.
				cardIndex ++;
			}
			else
			{
				card = m_carddeck.GetCard(i);
				cardIndex ++;
			}
			GameObject newCard = CreateCard(card, this, CardsOnTable);
			newCard.transform.SetParent(cardGameLayout.CardHolder);
			if(OrientationController.CurrentScreenOrientation == ScreenOrientation.LandscapeLeft)
			{
				// The scale is multiplied onto the prefab's own scale, and initScale is recorded
				// only after that.
				newCard.transform.localScale *= scaleCard * cardGameLayout.Landscape_CardScaleMultiply;
			}
			else
			{
				newCard.transform.localScale *= scaleCard;
			}
			CardBehaviour cb = newCard.GetComponent<CardBehaviour>();
			cb.initScale = newCard.transform.localScale;
			cb.indexOnTableCards = cardIndex - 1;
			cb.CardSlot = i;
			// Every card starts at CardPositionBeforeDeal with its Animator off, and the later
			// deal sequence animates from there.
			newCard.transform.position = CardPositionBeforeDeal;
			newCard.GetComponent<Animator>().enabled = false;
			CardsOnTable.Add(cb);

			if(startIndex%3 != 0)
			{
				if(i - startIndex == 1)
				{
					if(PlayerStateController.HasSavedData)
					{
						CardBehaviour foundCard = CardsOnTable.Find(cardWithSlot => cardWithSlot.CardSlot == startIndex);
						if(foundCard != null)
						{
							cb.AddBlockedCard(foundCard);
						} else {
							Debug.LogError("can't find card on table. StartIndex: " + startIndex);
						}
					} else {
						// Here CardsOnTable is indexed by slot number, so this path relies on list
						// position equalling slot. The saved path instead searches by CardSlot
						// because skipped slots break that match.
						cb.AddBlockedCard(CardsOnTable[startIndex]);
					}
					startIndex = i;
				}
			} 
			else
			{
				startIndex = i;
			}
		}

		//set up after deal cards and assign card to table
		if(PlayerStateController.HasSavedData)
		{
			if(OrientationController.CurrentScreenOrientation == ScreenOrientation.LandscapeLeft)
			{
				AssignSaveCardsToPile(scaleCard * cardGameLayout.Landscape_CardScaleMultiply);
			}
			else
			{
				AssignSaveCardsToPile(scaleCard);
			}

			//assign movedata to undo controller after deal the saved cards on table and pile
			if(UndoController.Instance != null)
			{
				// Undo history is loaded only after the table and pile cards exist, because
				// LoadMoveData looks cards up on the table, pile, deck and drawn lists.
				UndoController.Instance.LoadMoveData(pyramidCardData.cardGameData.MoveData, this);
			}
		}

		isCardMoving = true;

		yield return StartCoroutine(DealCardsToPyramidSequence(scaleCard));

		if(PlayerStateController.HasSavedData)
		{
			yield return StartCoroutine(DealSavedCardsToPile(scaleCard));
		}


		UpdateDeckView(true);
		foreach (var card in CardsOnTable)
		{
			// Only cards that still have at least one blocker after dealing become inactive.
			if(card.numberOfBlockerCards > 0)
			{
				card.SetCardInActive(true);
			}
		}

		isCardMoving = false;

		OnFinishDealCardsEvent(this);
	}
}
