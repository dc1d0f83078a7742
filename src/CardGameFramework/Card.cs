using UnityEngine;

namespace CardGameFramework{
	/// <summary>
	/// Represents a standard playing card.
	/// </summary>
	public class Card {

		/// <summary>
		/// Prefix attached to the card's asset filename.
		/// </summary>
		const string prefix = "Card";

		/// <summary>
		/// Card type.
		/// </summary>
		CardType type;

		/// <summary>
		/// Card value.
		/// </summary>
		int value;

		/// <summary>
		/// Initializes a new instance of the <see cref="Card"/> class.
		/// </summary>
		/// <param name="cardType">Card type.</param>
		/// <param name="cardValue">Card value.</param>
		public Card(CardType cardType, int cardValue)
		{
			// The value is stored unchecked; values outside 1..13 surface later as null strings.
			type = cardType;
			value = cardValue;
		}

		/// <summary>
		/// Creates a new card from the JSON structure.
		/// </summary>
		/// <returns>The card from JSON.</returns>
		/// <param name="cardData">Card data.</param>
		public static Card GetCardFromJSON(CardData cardData)
		{
			// Suit is cast straight to CardType, so an unknown number gives an undefined enum
			// value.
			return new Card((CardType)cardData.Suit, cardData.Number);
		}

		#region get card data

		/// <summary>
		/// Gets the card asset filename using the card type and card value.
		/// </summary>
		/// <returns>The card asset.</returns>
		public string GetCardAsset()
		{
			string cardValue = GetCardStringValue();
			string cardType = GetCardType();
			if(string.IsNullOrEmpty(cardValue) || string.IsNullOrEmpty(cardType))
			{
				// Null when either part is undefined, so callers must handle a missing asset name.
				return null;
			}

			// For example, Heart with value 12 gives "Card_Heart_Queen".
			string asset = string.Format("{0}_{1}_{2}", prefix, cardType, cardValue);

			return asset;
		}

		/// <summary>
		/// Returns the card suit.
		/// </summary>
		/// <returns>The card suit.</returns>
		public CardType GetCardSuit()
		{
			return type;
		}

		/// <summary>
		/// Returns the card suit as an integer value.
		/// </summary>
		/// <returns>The card suit int value.</returns>
		public int GetCardSuitIntValue()
		{
			return (int)type;
		}

		/// <summary>
		/// Gets the card number
		/// </summary>
		/// <returns>The card int value.</returns>
		public virtual int GetCardIntValue()
		{
			return value;
		}

		/// <summary>
		/// Returns the string representation of the card number.
		/// Either as a JQKA for Jack, Queen, King and Ace or
		/// as a number for the values 2 to 10.
		/// </summary>
		/// <returns>Card value.</returns>
		public virtual string GetCardStringValue()
		{
			// Values 2 to 10 print as digits; 1 and 11 to 13 use names, and anything else logs an
			// error and returns null.
			if(value > 1 && value < 11)
			{
				return value.ToString();
			}

			switch(value)
			{
			case 1:
				return "Ace";
			case 11:
				return "Jack";
			case 12:
				return "Queen";
			case 13:
				return "King";
			default:
				Debug.LogError("Undefined value");
				return null;
			}
		}

		/// <summary>
		/// Returns the string representation of the card type
		/// Heart, Clubs, Diamonds or Spades
		/// </summary>
		/// <returns>Card str value.</returns>
		public virtual string GetCardType()
		{
			switch(type)
			{
			case CardType.Club:
				return "Club";
			case CardType.Diamond:
				return "Diamond";
			case CardType.Heart:
				return "Heart";
			case CardType.Spades:
				// The Spades member maps to the singular "Spade" so asset names stay consistent.
				return "Spade";
			default:
				Debug.LogError("Undefined type");
				return null;
			}
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="Card"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="Card"/>.</returns>
		public override string ToString()
		{
			return string.Format("[Card]_{0}_{1}", GetCardType(), GetCardStringValue());
		}

        /// <summary>
        /// Compare card's info. Return true is the card is equal
        /// </summary>
        /// <param name="obj">Object.</param>
		public override bool Equals(object obj)
		{
			// Cards with the same suit and value count as equal. GetHashCode is not overridden to
			// match, so hashed collections will not treat equal cards as the same key.
			Card card = obj as Card;
			if(card == null)
			{
				return false;
			}

			if(this.GetCardSuit() == card.GetCardSuit() && this.GetCardIntValue() == card.GetCardIntValue())
			{
				return true;
			}

			return false;
		}
		#endregion
	}

}
