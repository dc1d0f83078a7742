/*
 * Records a deck refresh for undo: undoing lowers the logic's refreshDeck counter by one and plays
 * the reverse move-to-deck animation. Saving stores only the move type.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class RefreshDeckMove : CardGameFramework.CardMove
{
	public CardGameFramework.CardGamelogic gamelogic;

	public RefreshDeckMove(CardGameFramework.CardGamelogic m_gamelogic)
	{
		gamelogic = m_gamelogic;
	}

	public override IEnumerator UndoMove()
	{
		// With no logic reference the coroutine ends without yielding.
		if(gamelogic != null)
		{
			gamelogic.refreshDeck --;
			yield return gamelogic.ReverseMoveCardsToDeckAnimation();
		}
	}

	public override CardGameFramework.CardMoveData ToCardMoveData ()
	{
		return new CardGameFramework.CardMoveData(){MoveType = CardGameFramework.MoveType.RefreshDeck};
	}
}
