/*
 * Undoes a card draw by taking the card out of the list it now sits in, making the new last card
 * of that list interactable again, putting the card back at the front of the deck and playing the
 * reverse draw animation. If the logic then reports autocomplete is possible, the autocomplete UI
 * is shown. For saving, the draw is written as the card's suit, value and slot.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

[System.Serializable]
public class DrawnCardMove : CardGameFramework.CardMove
{
	CardGameFramework.CardBehaviour drawnCard;

	public DrawnCardMove(CardGameFramework.CardBehaviour card)
	{
		drawnCard = card;
	}

	public override IEnumerator UndoMove()
	{
		// Removing first means Last() below returns the card that lay under the drawn one.
		drawnCard.myCardList.Remove(drawnCard);
		if(drawnCard.myCardList.Count > 0)
		{
			var lastItem = drawnCard.myCardList.Last();
			if(lastItem != null)
			{
				lastItem.Interactable = true;
			}
		}

		drawnCard.gameLogic.CardsOnDeck.Insert(0, drawnCard);
		// myCardList now points at the deck list, so a later Remove on this card acts on the deck.
		drawnCard.myCardList = drawnCard.gameLogic.CardsOnDeck;
		
		// The deck count is read after the insert, so it includes this card.
		yield return drawnCard.ReverseDrawnCardAnimation(drawnCard.gameLogic.GetGameLayout().DeckHolder, drawnCard.gameLogic.CardsOnDeck.Count);

		if(drawnCard.gameLogic.CheckForAutocomplete())
		{
			drawnCard.gameLogic.EnableAutoCompleteUI();
		}
	}

	public override CardGameFramework.CardMoveData ToCardMoveData ()
	{
		CardGameFramework.CardMoveData cardData = new CardGameFramework.CardMoveData();
		cardData.DrawnCard = new CardGameFramework.CardData(
			drawnCard.GetCard().GetCardSuitIntValue(),
			drawnCard.GetCard().GetCardIntValue(),
			drawnCard.CardSlot);
		cardData.MoveType = CardGameFramework.MoveType.DrawCard;

		return cardData;
	}

}
