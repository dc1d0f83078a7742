/*
 * Turns the live state of a pyramid or classic solitaire game into indented JSON through
 * Newtonsoft.Json. Each public converter builds a fresh save object and copies the game logic's
 * deck, table and drawn-card lists into plain CardData records. It then adds the lists that belong
 * only to its mode: the pyramid pile, or one list per classic foundation. Next it appends undo
 * moves from UndoController and counters from StatTrackingManager and CardGamelogic. The data
 * classes below are the serialized shape, with the shared CardGameData nested inside each mode's
 * wrapper.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace CardGameFramework
{
    public static class CardJson
    {
        /// <summary>
        /// Setup Json data to save. Pack all the array and data as struct
        /// </summary>
        /// <returns>The to json.</returns>
        public static string ConvertPyramidDataToJSON(PyramidLogic cardlogic, int GameMode)
        {
            // GameMode is stored as given, and the constructor also creates every list empty, so
            // the Save helpers below only have to append.
            PyramidCardGameData data = new PyramidCardGameData(GameMode);

            SaveListOfCardGameData(ref data.cardGameData, cardlogic);

            // Pile cards go into the list that only the pyramid save has, outside the shared
            // CardGameData.
            SaveCards(cardlogic.CardsOnPile, data.CardsOnPile);

            // Save undo manager data if we have one in scene
            SaveUndoMoves(ref data.cardGameData);

            // Save player stats 
            SaveStats(ref data.cardGameData);

            return JsonConvert.SerializeObject(data, Formatting.Indented);
        }

        /// <summary>
        /// Unlike the pyramid path, this one sorts classicLogic.CardsOnTable in place before
        /// saving, so the live list is itself reordered and the saved table follows slot order.
        /// </summary>
        public static string ConvertClassicDataToJSON(ClassicSolitaireLogic classicLogic)
        {
            ClassicSolitaireGameData data = new ClassicSolitaireGameData();

            // Ascending by CardSlot: slots 5, 2, 9 end up as 2, 5, 9. Equal slots compare as 0,
            // and List.Sort is not stable, so such cards may change their relative order.
            classicLogic.CardsOnTable.Sort(delegate(CardBehaviour card1, CardBehaviour card2)
            {
                if (card1.CardSlot > card2.CardSlot)
                {
                    return 1;
                }
                else 
                {
                    if (card1.CardSlot == card2.CardSlot)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
            });
            SaveListOfCardGameData(ref data.cardGameData, classicLogic);

            // Save player stats 
            SaveStats(ref data.cardGameData);


            // One CardFoundationData per foundation, in the order of classicLogic.Foundations,
            // each holding the new list filled just above it.
            foreach (CardFoundation foundation in classicLogic.Foundations)
            {
                List<CardData> savedFoundationCards = new List<CardData>();
                SaveCards(foundation.CardsOnFoundation, savedFoundationCards);
                data.CardsOnFoundations.Add(new CardFoundationData(savedFoundationCards));
            }

            // Save undo manager data if we have one in scene
            SaveUndoMoves(ref data.cardGameData);

            return JsonConvert.SerializeObject(data, Formatting.Indented);
        }

        /// <summary>
        /// Appends the moves in UndoController.Instance.MoveList in list order, each converted by
        /// ToCardMoveData; with no controller instance, MoveData stays empty.
        /// </summary>
        static void SaveUndoMoves(ref CardGameData cardGameData)
        {
            if (UndoController.Instance != null)
            {
                foreach (CardMove move in UndoController.Instance.MoveList)
                {
                    cardGameData.MoveData.Add(move.ToCardMoveData());
                }
            }
        }

        /// <summary>
        /// Copies the current score, move, timer, combo, draw and move-point values from
        /// StatTrackingManager and the undo and hint counts from CardGamelogic at the moment of
        /// saving.
        /// </summary>
        static void SaveStats(ref CardGameData cardGameData)
        {
            cardGameData.ScoreCount = StatTrackingManager.PlayerScore;
            cardGameData.MovesCount = StatTrackingManager.PlayerMoves;
            cardGameData.GameTimer = StatTrackingManager.GameTimer;

            cardGameData.NumberOfCombo = StatTrackingManager.NumberOfCombo;
            cardGameData.NumberOfDrawCard = StatTrackingManager.numberOfDrawCard;
            cardGameData.PreviousMovePoints = StatTrackingManager.PreviousMovePoints;

            cardGameData.UndoCount = CardGamelogic.UndoCount;
            cardGameData.HintCount = CardGamelogic.HintCount;

        }

        //Save lists in a CardGamelogic to a CardGameData 
        static void SaveListOfCardGameData(ref CardGameData gameData, CardGamelogic gamelogic)
        {
            // Deck, table and drawn lists are saved in that order, and each keeps the order of its
            // source list.
            SaveCards(gamelogic.CardsOnDeck, gameData.CardsOnDeck);
            SaveCards(gamelogic.CardsOnTable, gameData.CardsOnTable);
            SaveCards(gamelogic.DrawnCards, gameData.DrawnCards);
        }

        // Covert a list of CardBehaviour to a list of CardData
        static void SaveCards(List<CardBehaviour> listToSave, List<CardData> savedList)
        {          
            // Appends rather than replaces, so a second call on the same target would add a second
            // copy; every caller here passes a freshly created list.
            int count = listToSave.Count;
            for (int i = 0; i < count; i++)
            {
                CardData cardData = ToCardData(listToSave[i]);
                savedList.Add(cardData);
            }
        }

        /// <summary>
        /// Extension method that flattens a card into its integer suit, integer value, current slot
        /// and number of blocker cards.
        /// </summary>
        public static CardData ToCardData(this CardBehaviour card)
        {
            return new CardData(card.GetCard().GetCardSuitIntValue(), card.GetCard().GetCardIntValue(), card.CardSlot, card.numberOfBlockerCards);
        }
    }

    /// <summary>
    /// Table, drawn-card and deck snapshots shared by both modes, plus the undo moves and the
    /// counters that SaveStats fills.
    /// </summary>
    [Serializable]
    public class CardGameData
    {
        public List<CardData> CardsOnTable = new List<CardData>();
        public List<CardData> DrawnCards = new List<CardData>();
        public List<CardData> CardsOnDeck = new List<CardData>();
        public List<CardMoveData> MoveData = new List<CardMoveData>();

        public int MovesCount;
        public int ScoreCount;
        public float GameTimer;
        
        public int NumberOfCombo;
        public int NumberOfDrawCard;
        public List<int> PreviousMovePoints = new List<int>();
        public int HintCount;
        public int UndoCount;
    }

    /// <summary>
    /// Classic save: the shared data plus one entry per foundation; the parameterless constructor
    /// creates both so the converter can append at once.
    /// </summary>
    [Serializable]
    public class ClassicSolitaireGameData
    {
        public CardGameData cardGameData;
        public List<CardFoundationData> CardsOnFoundations;

        public ClassicSolitaireGameData()
        {
            cardGameData = new CardGameData();
            CardsOnFoundations = new List<CardFoundationData>();
        }
    }

    /// <summary>
    /// Pyramid save: the shared data, the pile list and the game mode number passed in by the
    /// caller.
    /// </summary>
    [Serializable]
    public class PyramidCardGameData
    {
        public CardGameData cardGameData;
        public List<CardData> CardsOnPile;

        public int GameMode;
        
        public PyramidCardGameData(int gamemode)
        {
            GameMode = gamemode; 
            CardsOnPile = new List<CardData>();
            cardGameData = new CardGameData();
        }
    }

    /// <summary>
    /// Wraps one foundation's cards; the constructor keeps the list it is given rather than copying
    /// it.
    /// </summary>
    [Serializable]
    public class CardFoundationData
    {
        public List<CardData> cardsOnFoundation;
        public CardFoundationData(List<CardData> cardsData)
        {
            cardsOnFoundation = cardsData;
        }
    }

    /// <summary>
    /// Plain value record of one card; NumberOfBlockerCards is 0 when the constructor's last
    /// argument is left out.
    /// </summary>
    [Serializable]
    public struct CardData
    {
        public int Suit;
        public int Number;
        public int CardSlot;
        public int NumberOfBlockerCards;

        public CardData(int m_suit, int num, int cardSlot, int blocks = 0)
        {
            this.Suit = m_suit;
            this.Number = num;
            this.CardSlot = cardSlot;
            this.NumberOfBlockerCards = blocks;
        }
    }

    /// <summary>
    /// One undo step: the move type and drawn card, plus either a list of pyramid moves or a
    /// classic move record. The empty constructor sets neither of those two, so both start null.
    /// </summary>
    public class CardMoveData
    {
        public MoveType MoveType;
        public CardData DrawnCard;
        public List<PyramidCardMoveData> pyramidValidMove;
        public ClassicSolitaireMoveData classicValidMove;

        public CardMoveData()
        {
        }
    }

    public class ClassicSolitaireMoveData
    {
        public CardData movedCard;
        public CardData previousParentCard;
        public CardData blockedCard;
        public int previousSlot;

        public ClassicSolitaireMoveData()
        {
        }
    }

    /// <summary>
    /// Pyramid move entry; unlike the fields of CardMoveData, both of its lists start as empty
    /// lists.
    /// </summary>
    public class PyramidCardMoveData
    {
        public CardData card;
        public List<ValidMoveInfo> moveInfo = new List<ValidMoveInfo>();
        public List<CardData> blockedCards = new List<CardData>();
    }
}
