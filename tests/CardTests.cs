/*
 * Checks the card model without the host: the regular deck holds 52 distinct cards, generation
 * shuffles them, asset names follow suit and value with null for values 0 and 14, and cards are
 * equal by suit and value.
 */
using System.Linq;
using CardGameFramework;
using Xunit;

/// <summary>
/// Tests in the engine collection run one at a time, never in parallel with each other.
/// </summary>
[Collection("engine")]
public class CardTests
{
    [Fact]
    public void RegularDeckHoldsEachCardOnce()
    {
        Card[] cards = CardDeck.GenerateRegularCardDeck().cards.ToArray();
        Assert.Equal(52, cards.Length);
        // Counting distinct asset names rather than cards means a repeated card would drop the
        // count below 52.
        Assert.Equal(52, cards.Select(c => c.GetCardAsset()).Distinct().Count());
    }

    [Fact]
    public void ShuffleTopsTheDeckWithEveryCardEquallyOften()
    {
        // Unshuffled, the deck runs AC AD AH AS 2C ... KS; each card should come first in about
        // 1000 of 52000 decks.
        Card[] tops = Enumerable.Range(0, 52000).Select(i => CardDeck.GenerateRegularCardDeck().cards[0]).ToArray();
        // 52000 decks give an expected 52000 / 52 = 1000 per card, and the range allows 150 either
        // way. AD is the second unshuffled card and KS the last.
        Assert.InRange(tops.Count(c => c.Equals(new Card(CardType.Diamond, 1))), 850, 1150);
        Assert.InRange(tops.Count(c => c.Equals(new Card(CardType.Spades, 13))), 850, 1150);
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
