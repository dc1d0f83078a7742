/*
 * Records where a classic solitaire card came from so undo can move it back. previousSlot -1 means
 * the drawn pile, other negative values select a foundation, and zero or above is a table slot. A
 * table move can also carry a parent card to stack onto and a blocked card to link again.
 * ToCardMoveData copies the same fields into a ClassicSolitaireMoveData for saving.
 */
using UnityEngine;
using System.Collections;
using CardGameFramework;

public class ValidClassicSolitaireCardMove : CardMove 
{
	public CardBehaviour movedCard;
	public CardBehaviour previousParentCard;
	public CardBehaviour blockedCard;
	public int previousSlot;

	public ValidClassicSolitaireCardMove(){}
	public ValidClassicSolitaireCardMove(CardBehaviour cardToMove, CardBehaviour currentParentCard, int currentSlotInLayout, CardBehaviour currentBlockedCard = null)
	{
		movedCard = cardToMove;
		previousParentCard = currentParentCard;
		previousSlot = currentSlotInLayout;
		blockedCard = currentBlockedCard;
	}

	public override IEnumerator UndoMove ()
	{
		// The cast throws an InvalidCastException if the card's logic is not a
		// ClassicSolitaireLogic.
		var gameLogic = (ClassicSolitaireLogic)movedCard.gameLogic;
		if(previousSlot == -1)
		{
			//move back to drawned card pile
			yield return gameLogic.StartCoroutine(gameLogic.MoveToDrawnCards(movedCard));
		} 
		else if(previousSlot < 0)
		{
			//move back to foundation
			int foundationSlot = (previousSlot * -1) % 10;
			// -1 is tested first, so it never reaches this branch. For example, previousSlot -12
			// gives 12 % 10 = 2, which selects Foundations[2], and -3 selects Foundations[3].
			yield return gameLogic.StartCoroutine(gameLogic.MoveToFoundation(movedCard, gameLogic.Foundations[foundationSlot], true));
		} 
		else
		{
			//move back to table
			if(blockedCard != null)
			{
				// The blocking link is restored before the card is moved back.
				gameLogic.BlockCard(movedCard, blockedCard);
			}

			// A previous parent card takes precedence over the stored slot.
			if(previousParentCard != null)
			{
				Debug.Log("Previously has parent card");
				yield return gameLogic.StartCoroutine(gameLogic.MoveToCard(movedCard, previousParentCard, true));
			}
			else
			{
				Debug.Log("Previously doesn't have parent card");
				yield return gameLogic.StartCoroutine(gameLogic.MoveToSlot(movedCard, previousSlot, true));
			}


		}
	}

	public override CardMoveData ToCardMoveData ()
	{
		CardMoveData m_data = new CardMoveData();
		m_data.MoveType = MoveType.ValidGameMove;
		m_data.classicValidMove = new ClassicSolitaireMoveData();
		if(movedCard != null)
		{
			m_data.classicValidMove.movedCard = CardJson.ToCardData(movedCard);
		}
		else
		{
			// The data is still returned, just without the moved card.
			Debug.LogError("Something wrong. An undo move should have a movedCard");
		}
		if(blockedCard != null)
		{
			m_data.classicValidMove.blockedCard = CardJson.ToCardData(blockedCard);
		}

		if(previousParentCard != null)
		{
			m_data.classicValidMove.previousParentCard = CardJson.ToCardData(previousParentCard);
			Debug.Log("Previous card: " + m_data.classicValidMove.previousParentCard.Suit);
		}
		m_data.classicValidMove.previousSlot = previousSlot;
		return m_data;
	}
}
