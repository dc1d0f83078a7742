/*
 * Holds one pyramid move as the set of cards it touched. Each card is stored with the
 * ValidMoveInfo list its own Undo uses to return it and, optionally, the cards it blocked.
 * UndoMove calls Undo on every stored card in dictionary enumeration order, then yields once.
 * ToCardMoveData writes each card as suit, value and slot together with its move info and blocked
 * cards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CardGameFramework;

[System.Serializable]
public class ValidPyramidCardMove : CardMove
{
	Dictionary<CardBehaviour, List<ValidMoveInfo>> validMove;
	Dictionary<CardBehaviour, List<CardBehaviour>> blockedCardInfo;

	public ValidPyramidCardMove()
	{
		validMove = new Dictionary<CardBehaviour, List<ValidMoveInfo>>();
		blockedCardInfo = new Dictionary<CardBehaviour, List<CardBehaviour>>();
	}

	public void AddValidCardHistory(CardBehaviour card, List<ValidMoveInfo> moveInfo, List<CardBehaviour> blockedInfo = null)
	{
		// Dictionary.Add throws an ArgumentException for a card already in this move, so each card
		// can appear only once per move.
		validMove.Add(card, moveInfo);
		if(blockedInfo != null)
		{
			blockedCardInfo.Add(card, blockedInfo);
		}
	}

	public override IEnumerator UndoMove()
	{
		// Every card's Undo runs within a single frame, and the yield after the loop only ends the
		// coroutine one frame later.
		foreach(var move in validMove)
		{
			move.Key.Undo(move.Value);
		}
		yield return null;
	}

	public override CardMoveData ToCardMoveData ()
	{
		CardMoveData data = new CardMoveData();
		data.MoveType = MoveType.ValidGameMove;
		data.pyramidValidMove = new List<PyramidCardMoveData>();
		foreach(var move in validMove)
		{
			PyramidCardMoveData cardData = new PyramidCardMoveData();
			// The slot written is the card's current CardSlot at save time.
			cardData.card = new CardData(move.Key.GetCard().GetCardSuitIntValue(), move.Key.GetCard().GetCardIntValue(), move.Key.CardSlot);
			cardData.moveInfo = move.Value;
			// Only non-null lists are stored, so a card added without blocked info has none to write.
			if(blockedCardInfo.ContainsKey(move.Key))
			{
				foreach(var blockedCard in blockedCardInfo[move.Key])
				{
					cardData.blockedCards.Add(new CardData(blockedCard.GetCard().GetCardSuitIntValue(), blockedCard.GetCard().GetCardIntValue(), blockedCard.CardSlot));
				}
			}
			data.pyramidValidMove.Add(cardData);
		}
		return data;
	}
}

/// <summary>
/// One move target: a destination slot plus a position offset from it. Because it is a struct, each
/// list entry holds its own copy.
/// </summary>
public struct ValidMoveInfo
{
	public int cardSlot;
	public Vector3 OffsetFromCardSlot;

	public ValidMoveInfo(int moveToSlot, Vector3 offsetPosition)
	{
		cardSlot = moveToSlot;
		OffsetFromCardSlot = offsetPosition;
	}
}
