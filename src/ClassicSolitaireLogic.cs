using CardGameFramework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

/// <summary>
/// Main script for Classic Solitaire
/// </summary>
public class ClassicSolitaireLogic : CardGamelogic 
{
    /// <summary>
    /// Saved data which took from PlayerPrefs
    /// </summary>
    public static ClassicSolitaireGameData savedData;
    
    /// <summary>
    /// The card behaviour that player/hint is currently using
    /// </summary>
    public CardBehaviour m_selectedCard = null;

    /// <summary>
    /// The 4 foundations which to put cards for Classic Solitaire
    /// </summary>
    public List<CardFoundation> Foundations = new List<CardFoundation>();

    /// <summary>
    /// All empty slots which can put King card
    /// </summary>
    public List<int> EmptySlotForKing = new List<int>();

    /// <summary>
    /// All the cards on table which can be played
    /// </summary>
    public List<CardBehaviour> AvailableCards = new List<CardBehaviour>();

    /// <summary>
    /// Card's position before dealing
    /// </summary>
    protected Vector3 CardPositionBeforeDeal;

    /// <summary>
    /// Previous hint to make sure that consecutive hint isn't the same
    /// </summary>
    private CardBehaviour PreviousHintCard1 = null;
    
    /// <summary>
    /// Previous hint to make sure that consecutive hint isn't the same
    /// </summary>
    private CardBehaviour PreviousHintCard2 = null;

    /// <summary>
    /// Is the auto complete happening now or not. Don't need to call autocomplete again if it's already autocompleting
    /// </summary>
    bool CurrentlyAutocompleting = false;

    public override void RestartGame()
    {
        //Destroy all the cards on foundation
        foreach (var foundation in Foundations)
        {
            foreach (var card in foundation.CardsOnFoundation)
            {
                Destroy(card.gameObject);
            }
        }
        Foundations.Clear();
        EmptySlotForKing.Clear();
        AvailableCards.Clear();
        // Reset so that a new game can autocomplete again.
        CurrentlyAutocompleting = false;
        base.RestartGame();
    }
    public override void DealCards()
    {
        //Spawn all 4 foundations first
        for (int i = 0; i < 4; i++)
        {
            CardFoundation m_foundation = new CardFoundation(CardType.None, cardGameLayout.GetTopPileTransform(i));
            Foundations.Add(m_foundation);
        }

        if (PlayerStateController.HasSavedData)
        {
            Debug.Log("deal saved cards");
            StartCoroutine(DealSavedCardsSequence());
        }
        else
        {
            Debug.Log("deal cards");
            StartCoroutine(DealCardsSequence());
        }
    }
    System.Collections.IEnumerator DealSavedCardsSequence()
    {
        LoadSavedCards();

        // Order matters: table cards are dealt before foundations and the drawn pile, and
        // AssignEmptySlotForKings, ApplyLogicForSavedData and the undo load all run only after
        // every card list is filled.
        yield return StartCoroutine(DealCardsToTable());
        yield return StartCoroutine(DealSavedCardsToFoundations());
        yield return StartCoroutine(DealSavedDrawnCards());

        AssignEmptySlotForKings();
        ApplyLogicForSavedData();
        // Undo data is rebuilt last because LoadValidGameMove looks the moved, parent and blocked
        // cards up in the already restored foundation and table lists.
        LoadUndoData(savedData.cardGameData.MoveData, UndoController.Instance.MoveList);
    }
    System.Collections.IEnumerator DealCardsSequence()
    {
        // If saved data exists, this sequence stops before creating cards so that
        // DealSavedCardsSequence alone builds the board.
        if (PlayerStateController.HasSavedData)
        {
            Debug.Log("has saved data. Exit");
            yield break;
        }
        CreateCards(cardGameLayout.CardScaleMultiply);
        yield return StartCoroutine(DealCardsToTable());//Deal cards to table first

        AssignEmptySlotForKings();

        //Apply logic to the cards
        foreach (var cardOnTable in CardsOnTable)
        {
            // cards that is blocking
            CardBehaviour aboveCard = CardsOnTable.Find( card => card.CardSlot == cardOnTable.CardSlot - 7);
            if (aboveCard != null)
            {
                cardOnTable.AddBlockedCard(aboveCard);
            }

            //Get cards that can be move now
            if (cardOnTable.CardSlot % 8 == 0)
            {
                cardOnTable.Interactable = true;
                AvailableCards.Add(cardOnTable);
            }
        }
        OnFinishDealCardsEvent(this);
    }
    void AssignEmptySlotForKings()
    {
        for (int i = 0; i < 7; i++)
        {
            if (EmptySlotForKing.Contains(i))
                continue;
            bool isFound = true;
            foreach (var card in CardsOnTable)//Get the right column
            {
                if (card.CardSlot == i)
                {
                    isFound = false;
                    break;
                }
            }
            if (isFound)
            {
                EmptySlotForKing.Add(i);
            }
        }
    }
    IEnumerator DealSavedCardsToFoundations()
    {
        int foundationIndex = 0;
        while (foundationIndex < Foundations.Count)
        {
            int cardIndex = 0;
            while (cardIndex < Foundations[foundationIndex].CardsOnFoundation.Count)
            {
                CardBehaviour card = Foundations[foundationIndex].CardsOnFoundation[cardIndex];
                Vector3 moveToPosition = Foundations[foundationIndex].FoundationTransform.position - new Vector3(0 , 0 , cardIndex * 0.002f);
                yield return new WaitForSeconds(UnityEngine.Random.Range(cardGameLayout.RandomDealingDelay.x, cardGameLayout.RandomDealingDelay.y));
                StartCoroutine(card.MoveCardCoroutine(moveToPosition, UnityEngine.Random.Range(cardGameLayout.RandomDealingDuration.x, cardGameLayout.RandomDealingDuration.y), cardGameLayout.CardAnimationCurve, false, null, 0.4f, 0f));
                Quaternion finalRotation = Quaternion.AngleAxis(-180, card.transform.up) * card.transform.rotation;
                StartCoroutine(card.RotateCardCoroutine(finalRotation, 0.8f, cardGameLayout.CardAnimationCurve, null, true));
                cardIndex++;
            }
            foundationIndex++;
        }
    }
    IEnumerator DealSavedDrawnCards()
    {
        for (int i = 0; i < DrawnCards.Count; i++)
        {
            yield return StartCoroutine(DrawnCards[i].DrawnCardAnimation(cardGameLayout.DrawnCardHolder, i, 1));
        }
    }
    IEnumerator DealCardsToTable()
    {
        //Move the card into position, only flip if the cardSlot is divisible by 8
        foreach (var card in CardsOnTable)
        {
            Vector3 moveToPosition = cardGameLayout.CardSlots[card.CardSlot];
            yield return new WaitForSeconds(UnityEngine.Random.Range(cardGameLayout.RandomDealingDelay.x, cardGameLayout.RandomDealingDelay.y));
            StartCoroutine(card.MoveCardCoroutine(moveToPosition, UnityEngine.Random.Range(cardGameLayout.RandomDealingDuration.x, cardGameLayout.RandomDealingDuration.y), cardGameLayout.CardAnimationCurve, false, null, 0.4f, 0f));
            // A new game flips only the diagonal (exposed) cards. A restored game flips any card
            // that no longer has a blocker.
            bool flipCard = (!PlayerStateController.HasSavedData && (card.CardSlot % 8 == 0)) || (PlayerStateController.HasSavedData && card.numberOfBlockerCards <= 0);
            if (flipCard)
            {
                Quaternion finalRotation = Quaternion.AngleAxis(-180, card.transform.up) * card.transform.rotation;
                StartCoroutine(card.RotateCardCoroutine(finalRotation, 0.8f, cardGameLayout.CardAnimationCurve, null, true));
            }
        }
    }
    /// <summary>
    /// Get a card deck with a winnable layout. Use this carddeck to create the cards.
    /// </summary>
    /// <returns>CardDeck - the deck with winnable layout</returns>
    public CardDeck GenerateClassicWinningCardDeck()
    {
        List<int> indexes = new List<int>(); // keep the index of the cards which are on the last row
        CardDeck carddeck = CardDeck.GenerateRegularCardDeck();
        bool moveCheck = false;
        // The deck is reshuffled until at least one opening move exists: an Ace in the stock or on
        // the exposed row, a stock card that fits onto an exposed card, or two exposed cards that
        // fit onto each other. This only guarantees a first move, not a full win.
        do
        {
            //This is the place for the AI chek the cardlist if valid for the player to move
            indexes.Clear();
            carddeck.ShuffleDeck();

            //This is card slots from 0 -7 (column)
            List<int> initCardSlots = cardGameLayout.GetInitCardSlots();

            // Go through each card in deck. Get the cards on the last row and find out the cards that can move to deck
            for (int i = 0; i < 52; i++)
            {
                // The first 24 deck indices become the stock (see CreateCards). An Ace anywhere in
                // the stock counts as enough to accept the shuffle.
                if (i < 24)
                {
                    // found the Ace therefore this game is winnable
                    if (carddeck.cards[i].GetCardIntValue() == 1)
                    {
                        moveCheck = true;
                    }
                }
                else if (initCardSlots[51 - i] % 8 == 0) // keep the card in index on the last row
                {
                    indexes.Add(i);

                    //The card can fly into the foundations and this valid card can win the game therefore the game doesn't need to check anymore
                    if (carddeck.cards[i].GetCardIntValue() == 1)
                    {
                        moveCheck = true;
                    }
                }
            }
            //Only check the following if previous check is false
            if (!moveCheck)
            {
                //======check if middle of deck can go to foundation=====//
                for (int i = 0; i < 24; i++)
                {
                    foreach (int cardIndex in indexes)
                    {
                        if (IsValidMove(carddeck.cards[i], carddeck.cards[cardIndex]))
                        {
                            moveCheck = true;
                        }
                    }
                }
                //=============end check middle deck====================//
                if (!moveCheck)
                {
                    //=============check if the card on the last row can move to each other=============//
                    foreach (int cardIndex in indexes)
                    {
                        foreach (int cardIndex2 in indexes)
                        {
                            // A card is never compared with itself. Both directions are tested
                            // because IsValidMove is not symmetric: it requires the mover to be
                            // one rank below the target.
                            if (cardIndex != cardIndex2)
                            {
                                if (IsValidMove(carddeck.cards[cardIndex], carddeck.cards[cardIndex2]))
                                {
                                    moveCheck = true;
                                }
                                if (IsValidMove(carddeck.cards[cardIndex2], carddeck.cards[cardIndex]))
                                {
                                    moveCheck = true;
                                }
                            }

                        }
                    }
                    //===============end check================//
                }
            }
        }
        while (!moveCheck); //while loop until the sequence of card is possible

        return carddeck;
    }
    public IEnumerator MoveToDrawnCards(CardBehaviour cardToMove)
    {
        isCardMoving = true;
        // Deck cards carry slot -1 and are not part of the table's available or empty-slot
        // bookkeeping.
        if (cardToMove.CardSlot >= 0) //Don't remove when this is a card from the deck
        {
            AvailableCards.Remove(cardToMove); //Remove this card on the available cards to make sure we can't try to move it again
            if (cardToMove.parentCard != null)
            {
                // The parent becomes the exposed card of its column once this card leaves it.
                AvailableCards.Add(cardToMove.parentCard); //Add this parent card because it's original parent is now gone
                cardToMove.parentCard = null;
            }
            else
            {
                // With no parent the card was at the top of its column, so the column is now empty
                // and can take a King.
                EmptySlotForKing.Add(cardToMove.CardSlot); //This slot is now empty
            }
        }
        // The drawn pile is empty when the returning card was the only one drawn.
        if (DrawnCards.Count > 0)
            DrawnCards.Last().Interactable = false; //Old card shouldn't be interactable
        TransferCardToNewCardList(cardToMove, DrawnCards, cardGameLayout.DrawnCardHolder, true);
        
        Vector3 moveToPos = cardGameLayout.DrawnCardHolder.position - new Vector3(0, 0, (DrawnCards.Count * 0.002f));
        // Slot -1 marks the card as part of the deck or drawn pile from now on.
        cardToMove.CardSlot = -1;
        yield return StartCoroutine(cardToMove.MoveCardCoroutine(moveToPos, 0.2f));
        
        SortAvailableCardsList();

        isCardMoving = false;
    }

    /// <summary>
    /// Get the position to move a card above the card pile
    /// </summary>
    /// <param name="foundation"></param>
    /// <returns></returns>
    public Vector3 GetCardPilePosition(CardFoundation foundation, int offsetIndex = 0)
    {
        return foundation.FoundationTransform.position - new Vector3(0, 0, ((foundation.CardsOnFoundation.Count + offsetIndex) * 0.002f));
    }
    protected override void UnblockCards(CardBehaviour card)
    {
        if (card.BlockedCards == null)
            return;
        foreach (CardBehaviour blockCard in card.BlockedCards)
        {
            //Unblocked cards can now be moved
            Quaternion finalRotation = Quaternion.AngleAxis(-180, blockCard.transform.up) * blockCard.transform.rotation;
            StartCoroutine(blockCard.RotateCardCoroutine(finalRotation, 0.4f, cardGameLayout.CardAnimationCurve, null, true));
            blockCard.Interactable = true;
            // The counter goes down instead of being set to 0, so a card stays blocked while any
            // other blocker remains.
            blockCard.numberOfBlockerCards--;
            AvailableCards.Add(blockCard);
        }
        // The list is cleared so the same cards are never unblocked twice.
        card.BlockedCards = null;
    }
    /// <summary>
    /// Blocks ability to move a card without flipping it over
    /// </summary>
    /// <param name="cardToBlock"></param>
    /// <param name="blockedCard"></param>
    public override  void BlockCard(CardBehaviour cardToBlock, CardBehaviour blockedCard)
    {
        cardToBlock.AddBlockedCard(blockedCard);
        // The Animator is turned off because it would otherwise override the face-down rotation
        // set just below.
        blockedCard.GetComponent<Animator>().enabled = false;
        Quaternion finalRotation = Quaternion.identity;
        StartCoroutine(blockedCard.RotateCardCoroutine(finalRotation, 0.4f, cardGameLayout.CardAnimationCurve, null, false));
        blockedCard.Interactable = false;
        AvailableCards.Remove(blockedCard);
    }
    /// <summary>
    /// Sort the available card list which is used to find the cards that can be played 
    /// The cards on the lower index should come first. 
    ///  
    /// e.g
    ///  7      8
    ///  .      14
    /// 28
    /// the list should be 7 8 14 28. Because the player should play from left first
    /// </summary>
    private void SortAvailableCardsList()
    {
        //Sorting the list so that the card look for valid match from the ones on the left first
        if (AvailableCards != null && AvailableCards.Count > 0)
        {
            AvailableCards.Sort((card1, card2) => {
                // Slot % 7 is the column index, so cards are ordered left to right. Two cards in
                // the same column compare equal and keep no guaranteed order, because List.Sort is
                // not stable.
                int card1Value = card1.CardSlot % 7;
                int card2Value = card2.CardSlot % 7;
                if (card1Value > card2Value) return 1;
                if (card1Value == card2Value) return 0;
                return -1;
            });
        }
    }
    /// <summary>
    /// Check if this card can move to foundation
    /// </summary>
    /// <param name="cardToMove">this card</param>
    /// <param name="moveToFoundation">the foundation the card can move to</param>
    /// <returns></returns>
    bool CanGoToFoundation(CardBehaviour cardToMove, ref CardFoundation moveToFoundation)
    {
        int foundationIndex = -10;
        // Only the bottom card of a stack may go to a foundation.
        if (cardToMove.childCard != null)
        {//Card with children can't fly to foundation
            return false;
        }
        foreach (var found in Foundations)
        {
            // A card already on a foundation is never offered another foundation.
            if (found.CardsOnFoundation.Contains(cardToMove))
                return false;
        }
        foreach (var foundation in Foundations)
        {
            // The card needs to be valid and the card needs to fit with the cards on the foundation
            if (cardToMove.GetCard().GetCardIntValue() == foundation.NextValidCardOnFoundation())
            {
                // An empty foundation takes any suit as long as the value matches
                // NextValidCardOnFoundation. A started one also requires the suit of its first
                // card.
                if (foundation.CardsOnFoundation.Count == 0 || cardToMove.GetCard().GetCardSuit() == foundation.CardsOnFoundation.First().GetCard().GetCardSuit())
                {
                    moveToFoundation = foundation;
                    return true;
                }
            }
            foundationIndex--;
        }
        return false;
    }
    /// <summary>
    /// This function getting the position to move a King into a empty slot
    /// </summary>
    /// <param name="cardToMove">the King card</param>
    /// <param name="slotToMove">the slot that this card is going to move to</param>
    /// <param name="moveToPos">the move to position</param>
    /// <returns></returns>
    bool CanMoveToEmptySpace(Card cardToMove, ref int slotToMove, ref Vector3 moveToPos)
    {
        if (cardToMove.GetCardIntValue() == 13 && EmptySlotForKing.Count > 0)
        {
            // The first free column in list order is always the one taken. Its order depends on
            // how slots were added.
            slotToMove = EmptySlotForKing.First();
            moveToPos = cardGameLayout.CardSlots[slotToMove];
            return true;
        }
        return false;
    }
    /// <summary>
    /// Try to look for valid move for the input cardToMove. matchedCard will contain the card that can be played with or null if there is no play
    /// </summary>
    /// <param name="cardToMove">the card to compare to</param>
    /// <param name="matchedCard">the card that found the match with cardToMove.</param>
    /// <returns></returns>
    bool FindValidMove(Card cardToMove, ref CardBehaviour matchedCard)
    {
        // Classic Solitaire version
        foreach (CardBehaviour availableCard in AvailableCards)
        {
            // The card is never matched with itself.
            if (availableCard.GetCard().Equals(cardToMove))
            {
                continue;//Skip comparing if x card comparing y card equals to y card comparing x card
            }
            if (!availableCard.Interactable)
            {
                continue; // This card can't be used
            }
            if (IsValidMove(cardToMove, availableCard.GetCard()))
            {
                //found valid move
                matchedCard = availableCard;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// This function checks if cardToMove can play with the cardToCheck
    /// </summary>
    /// <param name="cardToMove">the card that is going to move</param>
    /// <param name="cardToCheck">the card to check</param>
    /// <returns>
    /// true - valid move
    /// false - not a valid move
    /// </returns>
    bool IsValidMove(Card cardToMove, Card cardToCheck)
    {
        // Despite the names, the test reads as "mover is red" equals "target is black". A red card
        // on a black one passes, and so does black on red, because both flags are then false.
        // Same-colour pairs always fail.
        bool hasOppositeColor = (cardToMove.GetCardSuit() == CardType.Diamond || cardToMove.GetCardSuit() == CardType.Heart);
        bool matchedCardOppositeColor = (cardToCheck.GetCardSuit() == CardType.Club || cardToCheck.GetCardSuit() == CardType.Spades);
        bool isCorrectOppositeColor = (hasOppositeColor == matchedCardOppositeColor);
        // The mover has to be exactly one rank lower than the target. For example, a 6 goes onto a
        // 7, and a King (13) never matches anything here.
        if (isCorrectOppositeColor && (cardToMove.GetCardIntValue() == (cardToCheck.GetCardIntValue() - 1)))
        {
            return true;
        }
        return false;
    }
    protected override void OnValidMoveEvent(CardGamelogic cgl)
    {
        base.OnValidMoveEvent(cgl);
    }

    //These functions are called by the undo controller to revert the cardslot
    protected void AddEmptySpaceIfValid(int slotNumber)
    {
        // Only slots 0-6 (the top row) count as empty columns. Deck (-1), foundation (negative)
        // and deeper slots are ignored, so callers can pass any slot.
        if (slotNumber >= 0 && slotNumber < 7)
        {
            if (!EmptySlotForKing.Contains(slotNumber))
            {
                EmptySlotForKing.Add(slotNumber);
            }
            else
            {
                Debug.Log("Already contains: " + slotNumber + "don't add");
            }
        }
    }
    /// <summary>
    /// Moving a King into a column takes that column off the empty list. Slots outside 0-6 are
    /// ignored.
    /// </summary>
    protected void RemoveEmptySpaceIfValid(int slotNumber)
    {
        if (slotNumber >= 0 && slotNumber < 7)
        {
            if (EmptySlotForKing.Contains(slotNumber))
            {
                Debug.Log("Remove slot: " + slotNumber);
                EmptySlotForKing.Remove(slotNumber);
            }
            else
            {
                Debug.Log("Doesn't contain this slot. Something wrong");
            }
        }
    }

    /// <summary>
    /// Load saved card into the proper lists
    /// </summary>
    protected void LoadSavedCards()
    {
        if (!PlayerStateController.HasSavedData)
        {
            Debug.LogError("No saved data");
            return;
        }
        CardPositionBeforeDeal = cardGameLayout.DeckHolder.transform.position;//set deck position initially to change after dealing

        // Saved cards are stacked beneath the deck position with a z offset that counts down from
        // 51, one step per card across all four lists, so each card keeps a distinct depth. With
        // all 52 cards present the last one lands at offset 0.
        int loopCount = 51;

        //Cards on Table
        if (savedData.cardGameData.CardsOnTable != null && savedData.cardGameData.CardsOnTable.Count > 0)
        {
            for (int i = 0; i < savedData.cardGameData.CardsOnTable.Count; i++)
            {
                GameObject card = CreateCardFromSavedData(savedData.cardGameData.CardsOnTable[i], this, CardsOnTable, cardGameLayout.CardHolder);
                loopCount--;
                card.transform.position = CardPositionBeforeDeal + new Vector3(0, 0, 0.002f * (loopCount));
            }
        }
        else
        {
            Debug.Log("No cards on table");
        }

        //Cards On Foundations
        if (savedData.CardsOnFoundations != null && savedData.CardsOnFoundations.Count > 0)
        {
            for (int i = 0; i < savedData.CardsOnFoundations.Count; i++)
            {
                for (int j = 0; j < savedData.CardsOnFoundations[i].cardsOnFoundation.Count; j++)
                {
                    // This indexes Foundations[i] directly, so DealCards must have created the
                    // four foundations before the saved cards are loaded.
                    GameObject card = CreateCardFromSavedData(savedData.CardsOnFoundations[i].cardsOnFoundation[j], this, Foundations[i].CardsOnFoundation, Foundations[i].FoundationTransform);
                    loopCount--;
                    card.transform.position = CardPositionBeforeDeal + new Vector3(0, 0, 0.002f * (loopCount));
                }
            }
        }
        else
        {
            Debug.Log("No cards on foundations");
        }

        //Drawn Cards
        if (savedData.cardGameData.DrawnCards != null && savedData.cardGameData.DrawnCards.Count > 0)
        {
            for (int i = 0; i < savedData.cardGameData.DrawnCards.Count; i++)
            {
                GameObject card = CreateCardFromSavedData(savedData.cardGameData.DrawnCards[i], this, DrawnCards, cardGameLayout.DrawnCardHolder);
                loopCount--;
                card.transform.position = CardPositionBeforeDeal + new Vector3(0, 0, 0.002f * (loopCount));
            }
        }
        else
        {
            Debug.Log("No cards were drawn");
        }

        //Cards On Deck
        if (savedData.cardGameData.CardsOnDeck != null && savedData.cardGameData.CardsOnDeck.Count > 0)
        {
            for (int i = 0; i < savedData.cardGameData.CardsOnDeck.Count; i++)
            {
                GameObject card = CreateCardFromSavedData(savedData.cardGameData.CardsOnDeck[i], this, CardsOnDeck, cardGameLayout.DeckHolder);
                // Deck cards have their collider turned off so that taps and drags never reach
                // them while they are still in the stock.
                card.GetComponent<Collider>().enabled = false;
                loopCount--;
                card.transform.position = CardPositionBeforeDeal + new Vector3(0, 0, 0.002f * (loopCount));
            }
        }
        else
        {
            Debug.Log("No cards on deck");
        }
    }

    /// <summary>
    /// Create card from deck for Classic Solitaire only
    /// </summary>
    /// <param name="scaleCard"></param>
    /// <param name="customDeck"></param>
    protected void CreateCards(float scaleCard, CardDeck customDeck = null)
    {
        CardPositionBeforeDeal = cardGameLayout.DeckHolder.transform.position;//set deck position initially to change after dealing
        if (customDeck != null)
        {
            m_carddeck = customDeck;
        }
        else if (!PlayerStateController.HasSavedData)//Create new cardgame deck with playable winning option only when it doesn't have saved data
        {
            m_carddeck = GenerateClassicWinningCardDeck();//Generate winning deck for Classic Solitaire
        }
        // Indices 51..24 become the 28 table cards and 23..0 the 24-card stock. The z offset
        // 0.002*i puts higher indices further from the camera in the deck pile.
        for (int i = 51; i >= 0; i--)
        {
            Card cardData = m_carddeck.GetCard(i);

            GameObject cardGO;
            CardBehaviour cardBehaviour;
            if (i < 24)
            {
                //create card and make them the child of card deck holder
                cardGO = CreateCard(cardData, this, CardsOnDeck);
                cardGO.transform.SetParent(cardGameLayout.DeckHolder);
                cardGO.transform.localScale = Vector3.one;
                cardGO.gameObject.GetComponent<Collider>().enabled = false;

                //adding cards into the carddDeck
                cardBehaviour = cardGO.GetComponent<CardBehaviour>();
                CardsOnDeck.Add(cardBehaviour);
                cardBehaviour.CardSlot = -1;//Set initial cardSlot to deck
            }
            else
            {
                //create card and make them the child of cardHolder
                cardGO = CreateCard(cardData, this, CardsOnTable);
                cardGO.transform.SetParent(cardGameLayout.CardHolder);
                cardGO.transform.localScale = Vector3.one;

                //adding cards into the entity
                cardBehaviour = cardGO.GetComponent<CardBehaviour>();
                CardsOnTable.Add(cardBehaviour);
                cardBehaviour.CardSlot = cardGameLayout.GetInitCardSlots()[51 - i];//Set initial cardSlot
            }
            cardBehaviour.Interactable = false;//default to false until we deal cards on the table
            cardGO.transform.position = CardPositionBeforeDeal + new Vector3(0, 0, 0.002f * i);
        }
    }

    /// <summary>
    /// Called when clicking on the deck or when undoing
    /// </summary>
    public override void DrawCard()
    {
        base.DrawCard();
    }

    /// <summary>
    /// Worker function for when the player stops dragging a card
    /// </summary>
    /// <param name="card"></param>
    public override void OnEndDragCard(CardBehaviour card)
    {
        // Drops are ignored while another move animation is running, so the lists are never
        // changed twice at the same time.
        if (isCardMoving)
            return;
        CardFoundation foundation = null;
        CardBehaviour matchedCard = null;
        int slot = -1;
        // Is there a foundation for us?
        if (CollideWithFoundation(card, ref foundation))
        {
            StartCoroutine(MoveToFoundation(card, foundation));
        }
        else if (CollideWithEmptySpaceForKing(card, ref slot))
        {
            // CollideWithEmptySpaceForKing only returns true after assigning a slot, so this
            // branch is a guard against an unexpected state.
            if (slot != -1)
            {
                StartCoroutine(MoveToSlot(card, slot));
            }
            else
            {
                Debug.Log("This is not possible. This line should never be printed :D");
                card.isInTransition = true;
                card.PlayInvalidAnimation(AnimationHashID.DragCardTrigger);
                OnInvalidMoveEvent(this);
            }
        }
        else if (IsCollideWithAvailableCard(card, ref matchedCard))//Is there a card for us?
        {
            StartCoroutine(MoveToCard(card, matchedCard));
        }
        else //Neither foundation and carrd's available so we return to previous postion
        {
            card.isInTransition = true;
            card.MoveBackToOriginalPosition();
            OnInvalidMoveEvent(this);
        }
    }
    bool CollideWithEmptySpaceForKing(CardBehaviour card, ref int slotToMove)
    {
        // Only Kings can drop into empty columns, and only when at least one column is free.
        if (card.GetCard().GetCardIntValue() != 13 || EmptySlotForKing.Count == 0)
        {
            return false;
        }
        // -1 means no collision found yet. The nearest colliding target wins.
        float distance = -1;
        foreach (int space in EmptySlotForKing)
        {
            Vector3 emptySlot = cardGameLayout.CardSlots[space];
            if (card.IsCollide(emptySlot))
            {
                if (distance == -1)
                {
                    distance = Vector3.Distance(card.transform.position, emptySlot);
                    slotToMove = space;
                }
                else
                {
                    float dis = Vector3.Distance(card.transform.position, emptySlot);
                    if (dis < distance)
                    {
                        distance = dis;
                        slotToMove = space;
                    }
                }
            }
        }
        if (distance != -1)
            return true;
        else
            return false;
    }
    /// <summary>
    /// Tests for collision between input card and all cards
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    bool CollideWithFoundation(CardBehaviour card, ref CardFoundation collidedFoundation)
    {
        if (card.childCard != null)
        {//Card with children can't fly to foundation
            return false;
        }
        float distance = -1;
        foreach (var foundation in Foundations)
        {
            bool isValidCard = card.GetCard().GetCardIntValue() == foundation.NextValidCardOnFoundation();
            // A foundation that does not accept this card is skipped before the collision test, so
            // a drop lands on the nearest foundation that does accept it.
            bool canMoveToPile = foundation.CardsOnFoundation.Count == 0 || card.GetCard().GetCardSuit() == foundation.CardsOnFoundation.First().GetCard().GetCardSuit();
            if (!isValidCard || !canMoveToPile)
                continue;
            if (card.IsCollide(foundation.FoundationTransform.position))
            {
                if (distance == -1)
                {
                    distance = Vector3.Distance(card.transform.position, foundation.FoundationTransform.position);
                    collidedFoundation = foundation;
                }
                else
                {
                    float dis = Vector3.Distance(card.transform.position, foundation.FoundationTransform.position);
                    if (dis < distance)
                    {
                        collidedFoundation = foundation;
                        distance = dis;
                    }
                }
            }
        }
        if (distance != -1)
            return true;
        else
            return false;
    }
	bool IsCollideWithAvailableCard(CardBehaviour card, ref CardBehaviour collidedCard)
	{
		float distance = -1;
		foreach (var availableCard in AvailableCards)
		{
			// A target has to overlap the card and be a legal move. When several qualify, the
			// nearest one by distance is chosen.
			if (card.IsCollide(availableCard) && IsValidMove(card.GetCard(), availableCard.GetCard()))
			{
				if (distance == -1)
				{
					distance = Vector3.Distance(card.transform.position, availableCard.transform.position);
					collidedCard = availableCard;
				}
				else
				{
					float dis = Vector3.Distance(card.transform.position, availableCard.transform.position);
					if (dis < distance)
					{
						collidedCard = availableCard;
						distance = dis;
					}
				}
			}
		}
        if (distance != -1)
            return true;
        else
            return false;
    }
    /// <summary>
    /// Behaviour when OnTap card is activated
    /// </summary>
    /// <param name="card"></param>
    public override void OnTapCard(CardBehaviour card)
    {
        // Taps are ignored while a move animation is running.
        if (isCardMoving)
            return;
        m_selectedCard = card;
        int matchedSlotForKing = -1;
        int emptySlotForKing = -1;
        CardFoundation foundation = null;
        Vector3 kingEmptySlotPos = Vector3.zero;
        CardBehaviour matchedCard = null;
        // The tap priority is foundation first, then an empty column for a King, then a card on
        // the table.
        if (CanGoToFoundation(card, ref foundation))
        {
            StartCoroutine(MoveToFoundation(card, foundation));
        }
        else if (CanMoveToEmptySpace(card.GetCard(), ref emptySlotForKing, ref kingEmptySlotPos))
        {
            StartCoroutine(MoveToSlot(card, emptySlotForKing));
        }
        else if (FindValidMove(card.GetCard(), ref matchedCard))
        {
            StartCoroutine(MoveToCard(card, matchedCard));
        }
    }
    /// <summary>
    /// The main function to move card to slot
    /// </summary>
    /// <param name="cardToMove"></param>
    /// <param name="newSlot"></param>
    /// <returns></returns>
    public IEnumerator MoveToSlot(CardBehaviour cardToMove, int newSlot, bool isUndo = false)
    {
        SoundController.Instance.PlayValidMoveSound();
        OnValidMoveEvent(this);
        isCardMoving = true;
        // Cards coming from the drawn pile are moved into the table list first.
        if (cardToMove.myCardList != CardsOnTable)
        {
            TransferCardToNewCardList(cardToMove, CardsOnTable, cardGameLayout.CardHolder, true);
        }
        // A normal move is recorded for undo with the card's previous parent, slot and first
        // blocked card. An undo move skips recording and instead reattaches the old parent as
        // available.
        if (!isUndo)
        {
            CardBehaviour blockedCard = (cardToMove.BlockedCards != null && cardToMove.BlockedCards.Count > 0) ? cardToMove.BlockedCards[0] : null;
            ValidClassicSolitaireCardMove move = new ValidClassicSolitaireCardMove(cardToMove, cardToMove.parentCard, cardToMove.CardSlot, blockedCard);
            if (UndoController.Instance != null)
            {
                UndoController.Instance.MoveList.Add(move);
            }
        }
        else if (cardToMove.parentCard != null)
        {
            //assign transform to cardHolder
            cardToMove.transform.SetParent(cardGameLayout.CardHolder);
            AvailableCards.Add(cardToMove.parentCard);
            cardToMove.parentCard = null;
        }
        // Leaving a top-row slot frees that column. This runs before CardSlot is overwritten.
        AddEmptySpaceIfValid(cardToMove.CardSlot);
        cardToMove.CardSlot = newSlot;
        Vector3 moveToPos = cardGameLayout.CardSlots[newSlot];
        RemoveEmptySpaceIfValid(newSlot);
        // A card with no child is itself the exposed card. Otherwise its parent is added back
        // instead.
        if (cardToMove.childCard == null && !AvailableCards.Contains(cardToMove))
        {
            AvailableCards.Add(cardToMove);
        }
        else if (cardToMove.parentCard != null)
        {
            AvailableCards.Add(cardToMove.parentCard);
        }
        //Move cards on table
        yield return StartCoroutine(cardToMove.MoveCardCoroutine(moveToPos, 0.2f));
        SoundController.Instance.PlaySoundWithDelay(SoundController.Instance.audioSource, SoundController.Instance.cardMatchSound, 0.2f);
        if (!isUndo)
        {
            // When undoing, cards are not flipped face up again. The undo logic restores blocking
            // separately.
            UnblockCards(cardToMove);
        }
        cardToMove.UnSelected();
        isCardMoving = false;
        SortAvailableCardsList();
    }
    /// <summary>
    /// Move cardToMove over matchedCard
    /// </summary>
    /// <param name="cardToMove">The card to move</param>
    /// <param name="matchedCard">The card to move over</param>
    /// <returns></returns>
    public IEnumerator MoveToCard(CardBehaviour cardToMove, CardBehaviour matchedCard, bool isUndo = false)
    {
        Debug.Log("Match card");
        SoundController.Instance.PlayValidMoveSound();
        OnValidMoveEvent(this);
        isCardMoving = true;
        if (cardToMove.myCardList != CardsOnTable)
        {
            TransferCardToNewCardList(cardToMove, CardsOnTable, cardGameLayout.CardHolder, true);
        }

        //We lost the matchedCard, no longer need it as an option for moves.
        AvailableCards.Remove(matchedCard);

        if (!isUndo)
        {
            CardBehaviour blockedCard = (cardToMove.BlockedCards != null && cardToMove.BlockedCards.Count > 0) ? cardToMove.BlockedCards[0] : null;
            ValidClassicSolitaireCardMove move = new ValidClassicSolitaireCardMove(cardToMove, cardToMove.parentCard, cardToMove.CardSlot, blockedCard);
            if (UndoController.Instance != null)
            {
                UndoController.Instance.MoveList.Add(move);
            }
        }

        AddEmptySpaceIfValid(cardToMove.CardSlot);
        // The table is a 7-wide grid of slot numbers, so the slot directly below a card is its
        // slot + 7. For example, a card moved onto slot 8 ends up in slot 15.
        int newSlot = matchedCard.CardSlot + 7;
        cardToMove.CardSlot = newSlot;
        Vector3 moveToPos = cardGameLayout.CardSlots[newSlot];
        RemoveEmptySpaceIfValid(newSlot);
        if (cardToMove.childCard == null && !AvailableCards.Contains(cardToMove))
        {
            AvailableCards.Add(cardToMove);
        }
        else if (cardToMove.parentCard != null)
        {
            AvailableCards.Add(cardToMove.parentCard);
        }

        //Move cards on table
        yield return StartCoroutine(cardToMove.MoveCardCoroutine(moveToPos, 0.2f));
        // The card is parented under the target's first child transform so that it moves with the
        // stack.
        cardToMove.transform.SetParent(matchedCard.transform.GetChild(0));
        matchedCard.childCard = cardToMove;
        cardToMove.parentCard = matchedCard;
        SoundController.Instance.PlaySoundWithDelay(SoundController.Instance.audioSource, SoundController.Instance.cardMatchSound, 0.2f);
        if (!isUndo)
        {
            UnblockCards(cardToMove);
        }
        cardToMove.UnSelected();
        isCardMoving = false;
        SortAvailableCardsList();
    }

    /// <summary>
    /// This function will be called before state chaneg 
    /// </summary>
    /// <param name="cgl"></param>
    protected override void OnCardMoveToPileEvent(CardGamelogic cgl)
    {
        base.OnCardMoveToPileEvent(cgl);
        //Check if any card is left on table, deck or drawn pile, if not, we win
        if (CardsOnTable.Count == 0 && CardsOnDeck.Count == 0 && DrawnCards.Count == 0)
        {
            OnGameWin(this);
            return;
        }

        //We don't need to check for autocomplete if it's currently autocompleting
        if (CurrentlyAutocompleting)
            return;

        //If there are cards left on deck or drawn pile, don't check or enable autocomplete
        if (CardsOnDeck.Count > 0 || DrawnCards.Count > 0)
        {
            return;
        }

        //Check for cards that are not interactable
        foreach (var card in CardsOnTable)
        {
            if (!card.Interactable)//disable if there is one or more cards that aren't interactable
            {
                return;
            }
        }

        //If foundation is empty then we can't autocomplete
        if (Foundations[0].CardsOnFoundation.Count == 0 || Foundations[1].CardsOnFoundation.Count == 0 ||
            Foundations[2].CardsOnFoundation.Count == 0 || Foundations[3].CardsOnFoundation.Count == 0)
        {
            return;
        }
        Debug.Log("AUTOCOMPLETE ENABLED!!!!");
        EnableAutoCompleteUI();
    }
    public override void OnGameWin(CardGamelogic cgl)
    {
        CardGamelogic.gameWinCount++;
        // The rating screen replaces the win screen only on the second win, and only if the app
        // has not been rated.
        if (CardGamelogic.gameWinCount == 2 && !AppRating.IsAppRated)
        {
            UIManager.Instance.ChangeState(UIState.GAME_RATING);
        }
        else {
            UIManager.Instance.ChangeState(UIState.GAME_WIN);
        }
        base.OnGameWin(cgl);
    }
    protected override IEnumerator Autocomplete()
    {
        if (CurrentlyAutocompleting)
            yield break;
        CurrentlyAutocompleting = true;

        // Cards are sorted by value so that each card sent to its foundation is the next one that
        // foundation needs.
        SortCardsForAutocomplete();

        // Maps suit index to the foundation that holds that suit. This relies on every foundation
        // having been started, which OnCardMoveToPileEvent checks before offering autocomplete.
        int[] suitFoundations = new int[4]; //0 = Spade 1 = Hearts, 2 = Diamonds 3 = Clubs
        //We want to know which pile is what suit.
        for (int i = 0; i < 4; i++)
        {
            if (Foundations[i].CardsOnFoundation.Count > 0)
            {
                Card cardOnFoundation = Foundations[i].CardsOnFoundation[0].GetCard();
                //We get the int of the suit so we know which index to set the pile in
                suitFoundations[cardOnFoundation.GetCardSuitIntValue()] = i;
            }
        }
        
        // Each MoveToFoundation removes CardsOnTable[0] from the table list, which is what moves
        // this loop forward.
        while (CardsOnTable.Count > 0)
        {
            int suit = CardsOnTable[0].GetCard().GetCardSuitIntValue();
            yield return MoveToFoundation(CardsOnTable[0], Foundations[suitFoundations[suit]],false,true);
        }
    }
    void SortCardsForAutocomplete()
    {
        //Sorting the list so that the lowest cards go to the foundations first
        if (CardsOnTable != null && CardsOnTable.Count > 0)
        {
            CardsOnTable.Sort((card1, card2) => {
                int card1Value = card1.GetCard().GetCardIntValue();
                int card2Value = card2.GetCard().GetCardIntValue();
                if (card1Value > card2Value) return 1;
                if (card1Value == card2Value) return 0;
                return -1;
            });
        }
    }


    public override IEnumerator ShowHintSequence()
    {
        List<CardBehaviour> hints = new List<CardBehaviour>();
        bool foundValidMove = CheckCardCanMove(CardsOnTable, ref hints);
        if (foundValidMove)
        {
            // When there is valid move
            if (hints.Count == 2)//there are 2 cards to move; show hints to move from 1 card to the other card
            {
                yield return StartCoroutine(ShowHints(hints[0], hints[1]));
            }
            else//there is only 1 card to move
            {
                CardFoundation foundationSlot = null;
                if (CanGoToFoundation(hints[0], ref foundationSlot))
                {
                    yield return StartCoroutine(ShowHintEmptySlot(hints[0], foundationSlot.FoundationTransform.position));
                }
                else
                {
                    yield return StartCoroutine(ShowHintEmptySlot(hints[0], GetSlotPosition(EmptySlotForKing[0])));
                }
            }
        }
        else if (CardsOnDeck.Count > 0)
        {
            yield return StartCoroutine(ShowDrawCardHint());
        }
        else if (refreshDeck >= 3) {
            if (HintController.outOfMovePanel != null) {
                Debug.Log("===Out of move");
                HintController.outOfMovePanel.EnableOutOfMoveUI();
                HintCount++;
            }
            else {
                Debug.LogError("===null error ");
            }
        }else {
            yield return StartCoroutine(ShowRefreshDeckHint());
        }
        yield return null;
       

    }
    /// <summary>
    /// Check if this card can move to somewhere in the list
    /// </summary>
    /// <param name="ListToCheck">The list of card that will try to be placed</param>
    /// <param name="hints">The cards to move 2 cards</param>
    /// <returns></returns>
    public override bool CheckCardCanMove(List<CardBehaviour> ListToCheck, ref List<CardBehaviour> hints)
    {
        bool foundHint = false;
        CardBehaviour currentHintCard1 = null;
        CardBehaviour currentHintCard2 = null;
        CardBehaviour newHintCard1 = null;
        CardBehaviour newHintCard2 = null;

        /////*******THIS IS FOR CHECKING IF THE CURRENT CARD CAN MOVE TO FOUNDATION*******///
        foreach (var card in ListToCheck)//Loop through all cards in card on table
        {
            CardFoundation foundation = null;
            if (card.Interactable && CanGoToFoundation(card, ref foundation))
            {
                hints.Clear();
                hints.Add(card);
                if (foundation.CardsOnFoundation.Count > 0)
                {
                    hints.Add(foundation.CardsOnFoundation[foundation.CardsOnFoundation.Count - 1]);
                }
				//Found an optimal move
				if (currentHintCard1 == null)
				{
					currentHintCard1 = hints[0];
                    if (hints.Count > 1)
                    {
                        currentHintCard2 = hints[1];
                    }
                }else if (newHintCard1 == null)
                {
                    newHintCard1 = hints[0];
                    if (hints.Count > 1)
                    {
                        newHintCard2 = hints[1];
                    }
                }
                foundHint = true;
            }
        }
        ////**********END OF CHECKING FOR MOVE TO FOUNDATION*********///

        ////**********THIS IS FOR CHECKING IF THERE IS ANY KINGS*********///
        foreach (var card in ListToCheck)
        {
            if (card.GetCard().GetCardIntValue() != 13)//Not king; ignore
            {
                continue;
            }
            else if ((card.Interactable && card.CardSlot > 7) || (DrawnCards.Count > 0 && card == DrawnCards.Last())) // King on lower row or on top of the drawn cards
            {
                if (EmptySlotForKing.Count > 0)
                {
                    hints.Clear();
                    hints.Add(card);
					//Found an optimal move
					if (currentHintCard1 == null)
					{
						currentHintCard1 = hints[0];
					}
					else if (newHintCard1 == null)
					{
						newHintCard1 = hints[0];
					}
					foundHint = true;
                }
            }
        }
        //////**********END OF CHECKING FOR ANY KING*********///
        
        ////*********THIS IS FOR CHECKING IF A CARD CAN MOVE OVER ANOTHER CARD*********///
        foreach (var card in ListToCheck)//loop through all cards in hold and deck to find cards that can be played
        {
            // Cards already sitting on a face-up parent are skipped, so hints never suggest
            // shuffling a stack sideways.
            if (!card.Interactable || (card.parentCard != null && card.parentCard.Interactable))
            {//Current card can't be moved || Current card already sits on a playable parent
                continue;
            }

            foreach (var availableCard in AvailableCards)
            {
                if (availableCard.GetCard().Equals(card.GetCard()))
                {
                    continue;//Skip comparing if x card comparing y card equals to y card comparing x card
                }
                if (!availableCard.Interactable)
                {
                    continue; // This card can't be used
                }
                if (IsValidMove(card.GetCard(), availableCard.GetCard()))
                {
                    //If available card, that we want to play onto, already has a card over it, we don't want to do anything. See if there are more matches.
                    if (availableCard.childCard != null && availableCard.childCard.Interactable)
                    {
                        continue;
                    }
                    hints.Clear();
                    hints.Add(card);
                    hints.Add(availableCard);
                    //Found an optimal move
                    if (currentHintCard1 == null)
                    {
                        currentHintCard1 = hints[0];
                        currentHintCard2 = hints[1];
                    }
                    else if (newHintCard1 == null)
                    {
                        newHintCard1 = hints[0];
                        newHintCard2 = hints[1];
                    }
                    foundHint = true;
                }
            }
        }
        ////********END OF CHECKING IF A CARD CAN MOVE OVER ANOTHER CARD*********///

        if (!foundHint)
        {
            return false;
        }

        // Only the first and second hints found are kept. If the first one was shown last time,
        // the second is offered so that repeated hints alternate.
        if (newHintCard1 == null)
        {
            PreviousHintCard1 = currentHintCard1;
            PreviousHintCard2 = currentHintCard2;
            return true;
        }
        else
        {
			if (PreviousHintCard1 == currentHintCard1 && PreviousHintCard2 == currentHintCard2)
			{
				hints.Clear();
				hints.Add(newHintCard1);
				if (newHintCard2 != null)
					hints.Add(newHintCard2);
				PreviousHintCard1 = newHintCard1;
				PreviousHintCard2 = newHintCard2;
			}
			else {
                hints.Clear();
                hints.Add(currentHintCard1);
                if (currentHintCard2 != null)
                    hints.Add(currentHintCard2);
                PreviousHintCard1 = currentHintCard1;
                PreviousHintCard2 = currentHintCard2;
                return true;
            }
		}
        return foundHint;
    }

    /// <summary>
    /// Move cardToMove to the location matchedCard's location for hints
    /// </summary>
    /// <param name="cardToMove">The card to move</param>
    /// <param name="matchedCard">The card to move towards</param>
    /// <returns></returns>
    public override IEnumerator ShowHints(CardBehaviour cardToMove, CardBehaviour matchedCard)
    {
        isCardMoving = true;
        Vector3 originalPos = GetSlotPosition(cardToMove.CardSlot);

        Vector3 moveToPos = GetPositionNextToMatchedCard(cardToMove, matchedCard, 0f);
        
        // Moves the hint card slightly lower so the target card stays visible.
        moveToPos.y -= 0.1f;
        CardBehaviour[] cards = new CardBehaviour[] { cardToMove, matchedCard };
        List<CardBehaviour> dimCards = GetDimCards(cards);
        for (int i = 0; i < dimCards.Count; i++)
        {
            dimCards[i].SetCardInActive(false);
        }
        yield return StartCoroutine(cardToMove.MoveCardCoroutine(moveToPos, 0.2f, null, true));
        yield return new WaitForSeconds(cardGameLayout.ShowHintDuration);
        yield return StartCoroutine(cardToMove.MoveCardCoroutine(originalPos, 0.2f));
        for (int i = 0; i < dimCards.Count; i++)
        {
            dimCards[i].SetCardActive(false);
        }
        EnableHintArrow(new Vector3[] { GetSlotPosition(cards[0].CardSlot), GetSlotPosition(cards[1].CardSlot)});
        isCardMoving = false;
    }
    public IEnumerator ShowHintEmptySlot(CardBehaviour cardToMove, Vector3 slotPosition)
    {
        isCardMoving = true;
        Vector3 originalPos = GetSlotPosition(cardToMove.CardSlot);
        Vector3 moveToPos = slotPosition;

        CardBehaviour[] cards = new CardBehaviour[] { cardToMove };
        List<CardBehaviour> dimCards = GetDimCards(cards);
        for (int i = 0; i < dimCards.Count; i++)
        {
            dimCards[i].SetCardInActive(false);
        }
        yield return StartCoroutine(cardToMove.MoveCardCoroutine(moveToPos, 0.2f, null, true));
        yield return new WaitForSeconds(cardGameLayout.ShowHintDuration);
        yield return StartCoroutine(cardToMove.MoveCardCoroutine(originalPos, 0.2f));
        for (int i = 0; i < dimCards.Count; i++)
        {
            dimCards[i].SetCardActive(false);
        }
        EnableHintArrow(new Vector3[] { originalPos, moveToPos });
        isCardMoving = false;
    }
    /// <summary>
    /// Show hints to draw card 
    /// </summary>
    /// <returns></returns>
    public override IEnumerator ShowDrawCardHint()
    {
        // These preview animations are skipped in the CLASSIC game mode.
        if (GameModeManager.currentGameMode == GameModeManager.GameMode.Classic)
            yield break;
        List<CardBehaviour> dimCard = GetDimCards();
        for (int i = 0; i < dimCard.Count; i++)
        {
            dimCard[i].SetCardInActive(false);
        }
        isCardMoving = true;
        CardBehaviour card = CardsOnDeck.First();
        yield return StartCoroutine(card.DrawnCardAnimation(cardGameLayout.DrawnCardHolder, DrawnCards.Count + 1));
        yield return new WaitForSeconds(cardGameLayout.ShowHintDuration);
        yield return StartCoroutine(card.ReverseDrawnCardAnimation(cardGameLayout.DeckHolder, 0));
        for (int i = 0; i < dimCard.Count; i++)
        {
            dimCard[i].SetCardActive(false);
        }
        EnableHintArrow(new Vector3[] { cardGameLayout.DeckHolder.position });
        isCardMoving = false;
    }

    public override IEnumerator ShowRefreshDeckHint()
    {
        if (GameModeManager.currentGameMode == GameModeManager.GameMode.Classic)
            yield break;
        List<CardBehaviour> dimCard = GetDimCards();
        for (int i = 0; i < dimCard.Count; i++)
        {
            dimCard[i].SetCardInActive(false);
        }
        isCardMoving = true;
        
        yield return StartCoroutine(MoveCardsToDeckAnimation());
        yield return new WaitForSeconds(cardGameLayout.ShowHintDuration);
        yield return StartCoroutine(ReverseMoveCardsToDeckAnimation());

        for (int i = 0; i < dimCard.Count; i++)
        {
            dimCard[i].SetCardActive(false);
        }
        EnableHintArrow(new Vector3[] { cardGameLayout.DeckHolder.position });
        isCardMoving = false;
    }
    public override Vector3 GetSlotPosition(int slot)
    {
        // -1 marks a card in the deck or drawn pile, so it is handled by the base class together
        // with the table slots.
        if (slot >= -1)
        {
            return base.GetSlotPosition(slot);
        }
        // Undoes the foundation slot encoding from MoveToFoundation: slot -12 gives 12 % 10 = 2,
        // so Foundations[2]. Slots -1 and above (the drawn pile and table slots) go to the base
        // class instead.
        int foundationSlot = ((slot * -1) % 10);
        return Foundations[foundationSlot].FoundationTransform.position;
    }
    public Vector3 GetPositionNextToMatchedCard(CardBehaviour cardToMove, CardBehaviour matchedCard, float m_offset = 1)
    {
        // we need to move the card to closet position (left/right)
        Vector3 moveToPos = matchedCard.transform.position - new Vector3(0, 0, 0.002f);
        Vector3 offset = new Vector3(cardGameLayout.GetHorizontalSpaceBetweenEachCard(), 0, 0);
        Vector3 leftPos = matchedCard.transform.position - offset * m_offset;
        Vector3 rightPos = matchedCard.transform.position + offset * m_offset;

        float leftPosDistance = Vector3.Distance(cardToMove.transform.position, leftPos);
        float rightPosDistance = Vector3.Distance(cardToMove.transform.position, rightPos);
        // The hint card goes to whichever side of the target is closer to where it currently is.
        moveToPos.x = (leftPosDistance > rightPosDistance) ? rightPos.x : leftPos.x;
        return moveToPos;
    }
    private List<CardBehaviour> GetDimCards(CardBehaviour[] cardToMove = null)
    {
        List<CardBehaviour> dimCards = new List<CardBehaviour>();
        bool default_OnDrawnCard = false;
        if (DrawnCards != null && DrawnCards.Count > 0)
        {
            default_OnDrawnCard = true;
            // The top drawn card is added for a moment so it is dimmed along with the table. It is
            // taken off again before returning, because CardsOnTable is a shared list.
            CardsOnTable.Add(DrawnCards.Last());
        }
        int cardOnTableCount = CardsOnTable.Count;
        for (int i = 0; i < cardOnTableCount; i++)
        {
            if (CardsOnTable[i].numberOfBlockerCards > 0)//skip cards that can't be moved
                continue;
            if (cardToMove != null && cardToMove.Contains(CardsOnTable[i]))//skip ignore card
                continue;
            dimCards.Add(CardsOnTable[i]);
        }
        if (default_OnDrawnCard)
        {
            CardsOnTable.Remove(CardsOnTable.Last());
        }
        return dimCards;
    }

    void EnableHintArrow(Vector3[] pos)
    {
        for (int i = 0; i < pos.Length; i++)
        {
            TutorialArrows[i].transform.position = pos[i] - new Vector3(0, 0, 0.01f);
            TutorialArrows[i].SetActive(true);
        }
        // Restarts the input watcher so only one instance hides the arrows.
        StopCoroutine("CheckInputToDisableHintArrows");
        StartCoroutine(CheckInputToDisableHintArrows());
    }
    void DisableHintArrow()
    {
        for (int i = 0; i < TutorialArrows.Length; i++)
        {
            TutorialArrows[i].SetActive(false);
        }
    }
    IEnumerator CheckInputToDisableHintArrows()
    {
        bool checking = true;
        while (checking)
        {
            if (Input.touchCount > 0 || Input.GetMouseButton(0))
            {
                DisableHintArrow();
                checking = false;
            }
            yield return new WaitForEndOfFrame();
        }
    }
    public IEnumerator MoveToFoundation(CardBehaviour card, CardFoundation foundation, bool isUndo = false, bool turbo = false)
    {
		SoundController.Instance.PlaySound(SoundController.Instance.cardMatchSound, 0.05f);
		OnValidMoveEvent(this);
        card.Selected();
        isCardMoving = true;
        // Recorded before the transfer, because the card's list changes just below.
        bool needToSortAvailableCard = card.myCardList == CardsOnTable;

        //Move this card to foundation
        TransferCardToNewCardList(card, foundation.CardsOnFoundation);
        // The pile position is taken after the transfer, so the card's own entry already counts in
        // the pile offset.
        card.positionOnPile = GetCardPilePosition(foundation);

        if (!isUndo)
        {
            CardBehaviour blockedCard = (card.BlockedCards != null && card.BlockedCards.Count > 0) ? card.BlockedCards[0] : null;
            ValidClassicSolitaireCardMove move = new ValidClassicSolitaireCardMove(card, card.parentCard, card.CardSlot, blockedCard);
            if (UndoController.Instance != null)
            {
                UndoController.Instance.MoveList.Add(move);
            }
        }
        else if (card.parentCard != null)
        {
            AvailableCards.Add(card.parentCard);
            card.parentCard = null;
        }

        //Add empty space 
        AddEmptySpaceIfValid(card.CardSlot);
        if (AvailableCards.Contains(card))
        {
            AvailableCards.Remove(card);
            if (card.parentCard != null)
            {
                AvailableCards.Add(card.parentCard);
            }
        }
        int foundationSlot = Foundations.FindIndex(search => search == foundation);
        // Foundation cards store a negative slot: foundation index i becomes -(i + 10), so
        // foundation 0 is -10 and foundation 3 is -13. GetSlotPosition reverses this with (-slot)
        // % 10, and keeping it below -1 stops AddEmptySpaceIfValid from ever treating it as a
        // table column.
        card.CardSlot = (foundationSlot + 10) * -1;
        //Set position for the cards on pile
        Vector3 moveUpPosition = GetMoveUpPosition(card.transform);
        yield return StartCoroutine(card.MoveCardCoroutine(moveUpPosition, 0.2f));
        yield return StartCoroutine(CardGameParticles.Instance.StartShowCardParticle(card));
        yield return StartCoroutine(card.MoveCardCoroutine(card.positionOnPile, 0.2f,null,false,null,0,0.1f));
        card.transform.SetParent(foundation.FoundationTransform);
        if (card.parentCard != null)
        {
            card.parentCard = null;
        }
        CardGameParticles.Instance.ShowOnPileParticle(card.positionOnPile);
        if (!isUndo)
        {
            UnblockCards(card);
        }
        isCardMoving = false;
        // The win and autocomplete check runs after isCardMoving is cleared and the card has
        // reached the pile.
        OnCardMoveToPileEvent(this);
        card.UnSelected();
        if (needToSortAvailableCard)
        {
            SortAvailableCardsList();
        }
    }

    /// <summary>
    /// Apply logic to card on table when loading data
    /// </summary>
    void ApplyLogicForSavedData()
    {
        //By default every row is free to get one available card
        List<int> freeRows = new List<int>();
        for (int i = 0; i < 7; i++)
        {
            freeRows.Add(i);
        }
        for (int i = CardsOnTable.Count - 1; i >= 0; i--)
        {
            //Only face-up cards can be moved; face-down ones stay blocked
            CardsOnTable[i].Interactable = CardsOnTable[i].numberOfBlockerCards == 0;
            if (CardsOnTable[i].numberOfBlockerCards == 0)//Card that are not blocked, add to available card 
            {
                //Number of cards is not blocked. Its free to move
                int row = CardsOnTable[i].CardSlot % 7;
                if (freeRows.Contains(row))
                {
                    AvailableCards.Add(CardsOnTable[i]);
                    freeRows.Remove(row);
                }
            }
            int aboveCardSlot = CardsOnTable[i].CardSlot - 7;

            //Find the above card in the Slot
            CardBehaviour aboveCard = CardsOnTable.Find(cardToFind => cardToFind.CardSlot == aboveCardSlot);

            if (aboveCard == null)
                continue;
            // The card above is still face down, so the blocking relation is restored instead of
            // parenting this card onto it.
            if (aboveCard.numberOfBlockerCards > 0)//Continue to block this card since there is more cards blocking this card
            {
                CardsOnTable[i].AddBlockedCard(aboveCard);//Also add the blocked cards list
            }
            else//Card above is face up, so attach this card to it
            {
                //Apply the actual blocked logic by attaching the childs and its parents
                CardsOnTable[i].transform.SetParent(aboveCard.transform);
                //So here we set the child and parents
                CardsOnTable[i].parentCard = aboveCard;
                aboveCard.childCard = CardsOnTable[i];
            }
        }
        SortAvailableCardsList();
    }

    protected override void LoadDrawCardMove(ref List<CardMove> MoveList, CardMoveData move)
    {
        Card card = Card.GetCardFromJSON(move.DrawnCard);
        bool foundCard = false;
        CardBehaviour cb;
        if (FindCardOnDrawnList(card, out cb))
        {
            MoveList.Add(new DrawnCardMove(cb));
        }
        else if (FindCardOnDeck(card, out cb))
        {
            MoveList.Add(new DrawnCardMove(cb));
        }
        else if (FindCardOnFoundations(card, out cb))
        {
            MoveList.Add(new DrawnCardMove(cb));
        }
        else if (FindCardOnTable(card, out cb))
        {
            MoveList.Add(new DrawnCardMove(cb));
        }
        else
        {
            Debug.LogError("Couldn't find : " + card);
        }
    }
    protected override void LoadValidGameMove(ref List<CardMove> MoveList, CardMoveData move)
    {
        ValidClassicSolitaireCardMove validClassicSolitaireCardMove = new ValidClassicSolitaireCardMove();
        MoveList.Add(validClassicSolitaireCardMove);
        Card movedCard = Card.GetCardFromJSON(move.classicValidMove.movedCard);
        Card previousParent = Card.GetCardFromJSON(move.classicValidMove.previousParentCard);
        Card blockedCard = Card.GetCardFromJSON(move.classicValidMove.blockedCard);
        validClassicSolitaireCardMove.previousSlot = move.classicValidMove.previousSlot;
        // Saved moves are matched by card value against foundations and then the table. A match on
        // the table overrides a foundation match.
        for (int i = 0; i < Foundations.Count; i++)
        {
            foreach (var card in Foundations[i].CardsOnFoundation)
            {
                Card cardOnFound = card.GetCard();
                if (movedCard.Equals(cardOnFound))
                {
                    validClassicSolitaireCardMove.movedCard = card;
                }
                else if (previousParent.Equals(cardOnFound))
                {
                    validClassicSolitaireCardMove.previousParentCard = card;
                }
                else if (blockedCard.Equals(cardOnFound))
                {
                    validClassicSolitaireCardMove.blockedCard = card;
                }
            }
        }
        foreach (var card in CardsOnTable)
        {
            Card cardOnTable = card.GetCard();
            if (movedCard.Equals(cardOnTable))
            {
                validClassicSolitaireCardMove.movedCard = card;
            }
            else if (previousParent.Equals(cardOnTable))
            {
                validClassicSolitaireCardMove.previousParentCard = card;
            }
            else if (blockedCard.Equals(cardOnTable))
            {
                validClassicSolitaireCardMove.blockedCard = card;
            }
        }
    }
    protected bool FindCardOnFoundations(Card card, out CardBehaviour cb)
    {
        if (card == null)
        {
            cb = null;
            return false;
        }
        for (int i = 0; i < Foundations.Count; i++)
        {
            if (Foundations[i].CardsOnFoundation == null || Foundations[i].CardsOnFoundation.Count == 0)
            {
                continue;
            }
            List<CardBehaviour> foundations = Foundations[i].CardsOnFoundation;
            // Each pile holds one suit, so only the pile whose first card shares the suit is
            // searched.
            if (card.GetCardType() == foundations[0].GetCard().GetCardType())
            {
                for (int j = 0; j < foundations.Count; j++)
                {
                    if (card.GetCardIntValue() == foundations[j].GetCard().GetCardIntValue())
                    {
                        cb = foundations[j];
                        return true;
                    }
                }
            }
        }
        cb = null;
        return false;
    }
}
