/*
 * Exercises PyramidLogic's draw and refresh directly on a two-card stock. It checks which pile
 * each card sits in, which cards stay interactable, and how the empty-stock marker and card back
 * switch.
 */
using CardGameFramework;
using Xunit;

[Collection("engine")]
public class DrawFlowTests
{
    static void TapStock(PyramidLogic logic)
    {
        logic.DrawCard();
        // Waiting until neither a move nor a refresh is running lets the assertions see the
        // finished state, not a card in flight.
        Table.RunUntil(() => !logic.isCardMoving && !logic.isRefreshingDeck);
    }

    [Fact]
    public void DrawTakesTheFirstStockCardAndRefreshRestoresTheStock()
    {
        using Table table = new Table();
        PyramidLogic logic = table.Logic;
        PyramidCardBehaviour ace = table.AddCard(CardType.Spades, 1, logic.CardsOnDeck);
        PyramidCardBehaviour two = table.AddCard(CardType.Heart, 2, logic.CardsOnDeck);

        TapStock(logic);
        Assert.Equal(new CardBehaviour[] { two }, logic.CardsOnDeck);
        Assert.Equal(new CardBehaviour[] { ace }, logic.DrawnCards);
        Assert.Same(table.Layout.DrawnCardHolder, ace.transform.parent);
        // A card that has just been drawn is playable.
        Assert.True(ace.Interactable);

        TapStock(logic); // only the top drawn card stays playable; the stock shows empty
        Assert.Empty(logic.CardsOnDeck);
        Assert.Equal(new CardBehaviour[] { ace, two }, logic.DrawnCards);
        Assert.False(ace.Interactable);
        Assert.True(two.Interactable);
        Assert.True(table.EmptyDeck.activeSelf);
        Assert.False(table.CardBack.enabled);

        TapStock(logic); // refresh: the stock comes back in its order and its first card is drawn again
        // The refresh counter reads 1 after this single refresh.
        Assert.Equal(1, logic.refreshDeck);
        Assert.Equal(new CardBehaviour[] { two }, logic.CardsOnDeck);
        Assert.Equal(new CardBehaviour[] { ace }, logic.DrawnCards);
        Assert.True(ace.Interactable);
        Assert.False(table.EmptyDeck.activeSelf);
        Assert.True(table.CardBack.enabled);
    }
}
