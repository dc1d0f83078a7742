/*
 * Keeps an ordered list of Card models that serves as a deck: a static factory builds 52 cards and
 * shuffles them, and draws take cards from the end. Count returns 0 for both an uninitialised and
 * an empty list and logs each case. Shuffle, draw, indexed get and range removal use that as their
 * empty guard.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardGameFramework
{
    public class CardDeck
    {
        public List<Card> cards;

        public CardDeck()
        {
            cards = new List<Card>();
        }

        /// <summary>
        /// Reading Count on an empty deck logs a warning, so the guarded methods log whenever they
        /// are called on an empty deck.
        /// </summary>
        public int Count
        {
            get
            {
                if (cards == null)
                {
                    Debug.LogError("List of cards hasn't been initialized");
                    return 0;
                }
                if (cards.Count == 0)
                {
                    Debug.LogWarning("empty deck");
                    return 0;
                }
                return cards.Count;
            }
        }

        public static CardDeck GenerateRegularCardDeck()
        {
            CardDeck cardDeck = new CardDeck();
            cardDeck.GenerateCardDeck();
            cardDeck.ShuffleDeck();
            return cardDeck;
        }

        /// <summary>
        /// Returns null when no card matches, and the list is then unchanged.
        /// </summary>
        public Card GetCard(CardType type, int cardValue)
        {
            var cardToGet = cards.Find(match => match.GetCardSuit() == type && match.GetCardIntValue() == cardValue);
            cards.Remove(cardToGet);
            return cardToGet;
        }

        /// <summary>
        /// Builds 13 values × 4 suits = 52 cards, interleaved by value: value 1 of every suit
        /// first, then value 2, and so on.
        /// </summary>
        private void GenerateCardDeck()
        {
            cards = new List<Card>();
            for (int i = 1; i <= 13; i++)
            {
                cards.Add(new Card(CardType.Club, i));
                cards.Add(new Card(CardType.Diamond, i));
                cards.Add(new Card(CardType.Heart, i));
                cards.Add(new Card(CardType.Spades, i));
            }
        }


        public void ShuffleDeck()
        {
            if (Count == 0)
                return;
            int num = cards.Count;
            for (int i = 0; i < num; i++)
            {
                // Each position is swapped with itself or a later one, so every order is equally likely.
                int random = Random.Range(i, num);
                Card tempCard = cards[i];
                cards[i] = cards[random];
                cards[random] = tempCard;
            }
        }

        /// <summary>
        /// draw the last card
        /// </summary>
        public Card DrawCard()
        {
            if (Count == 0)
                return null;
            Card card = cards[cards.Count - 1];
            cards.Remove(card);
            return card;
        }

        /// <summary>
        /// Only the empty case returns null; any other out-of-range index is passed straight to the
        /// list.
        /// </summary>
        public Card GetCard(int index)
        {
            if (Count == 0)
                return null;
            return cards[index];
        }

        /// <summary>
        /// An invalid range is logged and swallowed, and the list is left as it was.
        /// </summary>
        public void RemoveCards(int index, int count)
        {
            if (Count == 0)
                return;
            try
            {
                cards.RemoveRange(index, count);
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.ToString());
            }

        }
        /// <summary>
        /// Appends the other deck's cards in their order and leaves that deck unchanged.
        /// </summary>
        public void AddDeck(CardDeck deckToAdd)
        {
            foreach (Card card in deckToAdd.cards)
            {
                cards.Add(card);
            }
        }
        public void AddCard(Card cardToAdd)
        {
            cards.Add(cardToAdd);
        }

        public void DebugRemainingCards()
        {
            foreach (var card in cards)
            {
                Debug.Log(card.ToString());
            }
        }
    }
}
