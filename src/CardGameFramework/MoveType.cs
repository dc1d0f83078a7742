/*
 * Move kinds: drawing a card, refreshing the deck, or a game move.
 */
namespace CardGameFramework
{
	public enum MoveType
	{
		DrawCard,
		RefreshDeck,
		ValidGameMove
	}
}
