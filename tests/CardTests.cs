using System.Linq;
using CardGameFramework;
using Xunit;

public class CardTests
{
    [Fact]
    public void RegularDeckHoldsEachCardOnce()
    {
        Card[] cards = CardDeck.GenerateRegularCardDeck().cards.ToArray();
        Assert.Equal(52, cards.Length);
        Assert.Equal(52, cards.Select(c => c.GetCardAsset()).Distinct().Count());
    }

    [Fact]
    public void AssetNamesFollowSuitAndValue()
    {
        Assert.Equal("Card_Heart_Queen", new Card(CardType.Heart, 12).GetCardAsset());
        Assert.Equal("Card_Spade_Ace", new Card(CardType.Spades, 1).GetCardAsset());
        Assert.Null(new Card(CardType.Club, 14).GetCardAsset());
        Assert.Null(new Card(CardType.Club, 0).GetCardAsset());
    }

    [Fact]
    public void CardsAreEqualBySuitAndValue()
    {
        Assert.True(new Card(CardType.Diamond, 7).Equals(new Card(CardType.Diamond, 7)));
        Assert.False(new Card(CardType.Diamond, 7).Equals(new Card(CardType.Heart, 7)));
        Assert.False(new Card(CardType.Diamond, 7).Equals(new Card(CardType.Diamond, 8)));
    }
}
