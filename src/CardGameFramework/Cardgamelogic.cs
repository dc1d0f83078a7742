/*
 * Base controller for a card game. It keeps the cards in four lists (table, deck, pile, drawn) and
 * moves cards between them, while subclasses fill in the virtual hooks for dealing, input, hints,
 * undo and autocomplete. Drawing takes the front deck card into DrawnCards and animates it. When
 * the deck is empty, a draw instead flips all drawn cards back into the deck and redraws the first
 * one, and refreshes past RefreshDeckAmount switch the UI to the lose state. Each card's
 * myCardList must name the list that holds it, and TransferCardToNewCardList keeps that pairing.
 * Static events broadcast moves, draws, restarts and wins. Static undo and hint counters take
 * their allowance from ServerDataController, and undo moves are recorded into
 * UndoController.MoveList and rebuilt from saved data by LoadUndoData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace CardGameFramework
{
	public class CardGamelogic : MonoBehaviour
	{
        /// <summary>
        /// Refreshes allowed when LimitRefreshDeck returns true. With 3, refreshDeck passes 0, 1
        /// and 2, so three refreshes succeed and the fourth attempt on an empty deck loses.
        /// </summary>
        public const int RefreshDeckAmount = 3;

		/// <summary>
		/// Resources subfolder that CreateCard combines with each card's asset name.
		/// </summary>
		protected const string subDirectory = "NewCards";

		protected CardDeck m_carddeck;

		public static event System.Action<CardGamelogic> ValidMoveEvent;

		public static event System.Action<CardGamelogic> InValidMoveEvent;

		public static event System.Action<CardGamelogic> DrawCardEvent;

		public static event System.Action<CardGamelogic> CardMovedToPileEvent;

		public static event System.Action<CardGamelogic> RestartGameEvent;

		public static event Action<CardGamelogic> FinishDealCardsEvent;

        public static event Action<CardGamelogic> OnGameWinEvent;

        public static event Action<int> IncreasementUndoCounterEvent;

        public static event Action<int> IncreasementHintCounterEvent;

        /// <summary>
        /// Static and assigned from outside. EnableAutoCompleteUI does nothing while it is null.
        /// </summary>
        public static AutoCompleteController autoCompleteController = null;
		
        /// <summary>
        /// True while cards animate between the drawn pile and the deck.
        /// </summary>
        public bool isRefreshingDeck = false;

        [SerializeField]
        public GameObject[] TutorialArrows;

        /// <summary>
        /// Refreshes done since the last restart or loss. DrawnCardSequence compares it with
        /// RefreshDeckAmount.
        /// </summary>
        public int refreshDeck = 0;                
        public static int gameWinCount = 0;

        private static int undoCount = 0;
        /// <summary>
        /// Read from ServerDataController on every access rather than cached, so the allowance
        /// follows the server data.
        /// </summary>
        public static int UNDO_COUNT
        {
            get { return ServerDataController.Instance.TotalUndo; }
        }
        private static int hintCount = 0;
        public static int HINT_COUNT
        {
            get { return ServerDataController.Instance.TotalHints; }
        }

        private static bool m_unlimitHint = false;

        /// <summary>
        /// Turning this on fills HintCount to the full allowance. Turning it off leaves the current
        /// count as it is.
        /// </summary>
        public static bool UnLimitHint
        {
            get { return m_unlimitHint; }
            set 
            {
                m_unlimitHint = value;
                if (m_unlimitHint)
                {
                    HintCount = HINT_COUNT;
                }
            }
        }

        private static bool m_unlimitUndo = false;

        /// <summary>
        /// Turning this on fills UndoCount to the full allowance. Turning it off leaves the current
        /// count as it is.
        /// </summary>
        public static bool UnLimitUndo
        {
            get { return m_unlimitUndo; }
            set 
            {
                m_unlimitUndo = value;
                if (m_unlimitUndo)
                {
                    UndoCount = UNDO_COUNT;
                }
            }
        }

        /// <summary>
        /// While unlimited, any assigned value is ignored and the full allowance is stored, so
        /// decrements have no effect. The event fires on every set, even when the value is
        /// unchanged.
        /// </summary>
        public static int HintCount
        {
            get { return hintCount; }
            set 
            {
                if (UnLimitHint)
                {
                    hintCount = HINT_COUNT;
                }
                else
                {
                    hintCount = value;
                }
                if (IncreasementHintCounterEvent != null)
                {
                    IncreasementHintCounterEvent(hintCount);
                }
            }
        }

        /// <summary>
        /// Same rules as HintCount: unlimited mode stores the allowance instead of the value, and
        /// every set raises IncreasementUndoCounterEvent.
        /// </summary>
        public static int UndoCount
        {
            get { return undoCount; }
            set 
            {
                if (UnLimitUndo)
                {
                    undoCount = UNDO_COUNT;
                }
                else
                {
                    undoCount = value;
                }
                if (IncreasementUndoCounterEvent != null)
                {
                    IncreasementUndoCounterEvent(undoCount);
                }
            }
        }
        public CardGameLayout cardGameLayout;

		/// <summary>
		/// Every card's myCardList refers to one of these four lists. Moves between lists should go
		/// through TransferCardToNewCardList so the two stay in step.
		/// </summary>
		public List<CardBehaviour> CardsOnTable = new List<CardBehaviour>();

		public List<CardBehaviour> CardsOnDeck = new List<CardBehaviour>();

		public List<CardBehaviour> CardsOnPile = new List<CardBehaviour>();

        public List<CardBehaviour> DrawnCards = new List<CardBehaviour>();

        public GameObject emptyDeck;

        public GameObject cardBack;
        public virtual void DealCards()
		{
		}

		public virtual void OnTapCard(CardBehaviour card)
		{
		}

		public virtual void OnBeginDragCard(CardBehaviour card)
		{
		}

		public virtual void OnEndDragCard(CardBehaviour card)
		{
		}

		public virtual void DrawCard()
		{
			// Drawing runs as a coroutine because both the draw and the refresh branch wait on
			// animations.
			StartCoroutine(DrawnCardSequence());
		}

		public virtual IEnumerator ShowHints(CardBehaviour cardToMove, CardBehaviour matchedCard)
		{
            yield return null;
		}

        public virtual IEnumerator ShowDrawCardHint()
        {
            yield return null;
        }
        public virtual IEnumerator ShowRefreshDeckHint()
        {
            yield return null;
        }
        public virtual IEnumerator ShowOneCardHint(CardBehaviour card)
        {
            yield return null;
        }
        public virtual IEnumerator ShowHintSequence()
        {
            yield return null;
        }

        public bool isCardMoving = false;

        /// <summary>
        /// The base version always allows a move. Overrides fill hints through the ref list.
        /// </summary>
        public virtual bool CheckCardCanMove(List<CardBehaviour> ListToCheck, ref List<CardBehaviour> hints)
        {
            return true;
        }

        public virtual void UndoValidMove(CardBehaviour card, List<ValidMoveInfo> info) { }

        public virtual void RestartGame()
        {
            // Coroutines are stopped before destroying cards so no running animation keeps working
            // on cards being torn down. The lists are cleared only after every card has been
            // handed to Destroy.
            StopAllCoroutines();
            foreach (var card in CardsOnDeck)
            {
                Destroy(card.gameObject);
            }
            foreach (var card in CardsOnPile)
            {
                Destroy(card.gameObject);
            }
            foreach (var card in CardsOnTable)
            {
                Destroy(card.gameObject);
            }
            foreach (var card in DrawnCards)
            {
                Destroy(card.gameObject);
            }

            this.CardsOnDeck.Clear();
            this.CardsOnPile.Clear();
            this.CardsOnTable.Clear();
            this.DrawnCards.Clear();

            refreshDeck = 0;
            // The refresh count is reset before listeners hear about the restart.
            OnRestartGameEvent(this);
        }

		protected virtual void OnFinishDealCardsEvent(CardGamelogic cgl)
		{
			if (FinishDealCardsEvent != null)
			{
				FinishDealCardsEvent(cgl);
			}
		}

		protected virtual void OnRestartGameEvent(CardGamelogic cgl)
		{
			if (RestartGameEvent != null)
			{
				RestartGameEvent(cgl);
			}
		}

		protected virtual void OnCardMoveToPileEvent(CardGamelogic cgl)
		{
            // The pile-landing sound is queued with a short delay before listeners are notified.
            SoundController.Instance.PlaySoundWithDelay(SoundController.Instance.audioSource, SoundController.Instance.landingOnPileSound, 0.1f, 0.1f);
			if (CardMovedToPileEvent != null)
			{
				CardMovedToPileEvent(cgl);
			}
		}

		protected virtual void OnDrawCardEvent(CardGamelogic cgl)
		{
			if (DrawCardEvent != null)
			{
				DrawCardEvent(cgl);
			}
		}

		protected virtual void OnValidMoveEvent(CardGamelogic cgl)
		{
			if (ValidMoveEvent != null)
			{
				ValidMoveEvent(cgl);
			}
		}

		protected virtual void OnInvalidMoveEvent(CardGamelogic cgl)
		{
            SoundController.Instance.PlayInvalidMoveSound();

			if (InValidMoveEvent != null)
			{
				InValidMoveEvent(cgl);
			}
		}

        public virtual void OnGameWin(CardGamelogic cgl)
        {
            if (OnGameWinEvent != null)
            {
                OnGameWinEvent(cgl);
            }
        }

		public virtual CardGameLayout GetGameLayout()
		{
			return this.cardGameLayout;
		}
        
        /// <summary>
        /// Sends every deck card to the drawn pile face-up, one at a time. Each flip is awaited,
        /// but the slide that follows is not, so one card's slide overlaps the next card's flip. At
        /// the end, only the top drawn card takes input.
        /// </summary>
        public virtual IEnumerator ReverseMoveCardsToDeckAnimation()
        {
            isRefreshingDeck = true;
            if (DrawnCards.Count > 0)
            {
                DrawnCards.First().Interactable = false;
            }

            int cardCount = CardsOnDeck.Count;

            for (int i = 0; i < cardCount; i++)
            {
                CardBehaviour card = CardsOnDeck[i];

                DrawnCards.Add(card);
                card.myCardList = DrawnCards;
                card.Interactable = false;

                // Each card sits 0.002 further along -z than the one before it. For example, the
                // tenth drawn card ends 0.02 in front of the holder, so later cards stack on top.
                Vector3 moveToPos = cardGameLayout.DrawnCardHolder.position - new Vector3(0, 0, DrawnCards.Count * 0.002f);

                // The flip ends halfway in x between the deck and the card, at the card's own
                // height, and 0.1 toward -z so the card passes in front of the others.
                Vector3 posWhenCompleteFlip = (cardGameLayout.DeckHolder.position + card.transform.position) * 0.5f;
                posWhenCompleteFlip.y = card.transform.position.y;
                posWhenCompleteFlip.z = card.transform.position.z - 0.1f;

                // The flip direction is mirrored for right-hand layouts.
                float angle = GameSettings.RightHandLayout ? -180 : 180;
                Quaternion finalRotation = Quaternion.AngleAxis(angle, card.transform.up) * card.transform.rotation;
                yield return StartCoroutine(card.FlipCardCoroutine(posWhenCompleteFlip, finalRotation, cardGameLayout.RandomDealingDuration.x, cardGameLayout.CardAnimationCurve));
                StartCoroutine(card.MoveCardCoroutine(moveToPos, cardGameLayout.RandomDealingDuration.y, cardGameLayout.CardAnimationCurve, true));
                card.transform.SetParent(cardGameLayout.DrawnCardHolder);
            }

            CardsOnDeck.Clear();

            DrawnCards.Last().Interactable = true;
            ShowEmptyDeck(true);

            isRefreshingDeck = false;
        }

        public virtual void UpdateDeckView(bool isEmpty)
        {
            ShowEmptyDeck(isEmpty);
        }

        /// <summary>
        /// The Find methods do a linear search with Card.Equals and return the first match. On a
        /// miss they set the out value to null and return false.
        /// </summary>
        public bool FindCardOnPileList(Card card, out CardBehaviour cardbehaviour)
        {
            foreach (CardBehaviour c in CardsOnPile)
            {
                if (c.GetCard().Equals(card))
                {
                    cardbehaviour = c;
                    return true;
                }
            }

            cardbehaviour = null;
            return false;
        }

        public bool FindCardOnDrawnList(Card card, out CardBehaviour cardbehaviour)
        {
            foreach (CardBehaviour c in DrawnCards)
            {
                if (c.GetCard().Equals(card))
                {
                    cardbehaviour = c;
                    return true;
                }
            }

            cardbehaviour = null;
            return false;
        }

        public bool FindCardOnDeck(Card card, out CardBehaviour cardbehaviour)
        {
            foreach (CardBehaviour c in CardsOnDeck)
            {
                if (c.GetCard().Equals(card))
                {
                    cardbehaviour = c;
                    return true;
                }
            }

            cardbehaviour = null;
            return false;
        }

        public bool FindCardOnTable(Card card, out CardBehaviour cardbehaviour)
        {
            foreach (CardBehaviour c in CardsOnTable)
            {
                if (c.GetCard().Equals(card))
                {
                    cardbehaviour = c;
                    return true;
                }
            }

            cardbehaviour = null;
            return false;
        }

        /// <summary>
        /// Loads the prefab named by the card asset from Resources and binds it to the logic and
        /// list. It does not add the card to the list; CreateCardFromSavedData does that.
        /// </summary>
        public GameObject CreateCard(Card card, CardGamelogic logic, List<CardBehaviour> cardList)
        {
			string path = Path.Combine(subDirectory, card.GetCardAsset());
			GameObject tempObj = Instantiate(Resources.Load(path)) as GameObject;
            CardBehaviour cb = tempObj.GetComponent<CardBehaviour>();
            cb.AssignCard(card, logic, cardList);
            return tempObj;
        }

        /// <summary>
        /// Restores the slot and blocker count from the saved data, so blocking state survives a
        /// reload without being recomputed.
        /// </summary>
        public GameObject CreateCardFromSavedData(CardData cardData, CardGamelogic gamelogic, List<CardBehaviour> holdList, Transform transformToParent)
        {
            Card card = Card.GetCardFromJSON(cardData);
            GameObject cardObj = CreateCard(card, gamelogic, holdList);
            cardObj.transform.SetParent(transformToParent);

            CardBehaviour cb = cardObj.GetComponent<CardBehaviour>();
            cb.CardSlot = cardData.CardSlot;
            cb.numberOfBlockerCards = cardData.NumberOfBlockerCards;
            holdList.Add(cb);

            return cardObj;
        }

        /// <summary>
        /// The base version always limits refreshes. Returning false lets an override refresh
        /// without end.
        /// </summary>
        protected virtual bool LimitRefreshDeck()
        {
            return true;
        }

        protected IEnumerator DrawnCardSequence()
        {
            // The loss check runs before the empty-drawn check, so once the limit is reached an
            // empty deck loses even when nothing has been drawn.
            if (CardsOnDeck.Count == 0)//refresh deck
            {
                if (LimitRefreshDeck() && refreshDeck >= RefreshDeckAmount)
                {
                    refreshDeck = 0;
                    UIManager.Instance.ChangeState(UIState.GAME_LOSE);
                    yield break;
                }
                if (DrawnCards.Count == 0)
                {
                    yield break;
                }
                if (UndoController.Instance != null)
                {
                    // The refresh is recorded for undo before its animation starts.
                    UndoController.Instance.MoveList.Add(new RefreshDeckMove(this));
                }

                ShowEmptyDeck(true);
                isCardMoving = true;
                isRefreshingDeck = true;
                yield return StartCoroutine(MoveCardsToDeckAnimation());
                isRefreshingDeck = false;
                isCardMoving = false;
                // The counter only grows after the refresh animation completes.
                refreshDeck++;
                yield break;
            }

            // Cards are drawn from the front of CardsOnDeck.
            CardBehaviour card = CardsOnDeck.First();
            CardsOnDeck.Remove(card);
            if (CardsOnDeck.Count == 0)
            {
                ShowEmptyDeck(true);
            }

            if (DrawnCards.Count > 0)
            {
                // The previous top drawn card stops taking input before the new card covers it.
                DrawnCards.Last().Interactable = false;
            }

            DrawnCards.Add(card);
            card.myCardList = DrawnCards;
            
            // The card starts 0.1 in front of the deck and 0.1 to the side chosen by the hand
            // layout, then animates into the drawn holder.
            card.transform.position = cardGameLayout.DeckHolder.position - cardGameLayout.DeckHolder.forward * 0.1f;

            if (GameSettings.RightHandLayout)
            {
                card.transform.position -= cardGameLayout.DeckHolder.right * 0.1f;
            }
            else
            {
                card.transform.position += cardGameLayout.DeckHolder.right * 0.1f;
            }

            if (UndoController.Instance != null)
            {

                UndoController.Instance.MoveList.Add(new DrawnCardMove(card));
            }
            
            card.Interactable = false;
            isCardMoving = true;
            yield return StartCoroutine(card.DrawnCardAnimation(cardGameLayout.DrawnCardHolder, DrawnCards.Count));
            isCardMoving = false;
            if (!isCardMoving)
            {
                DrawnCards.Last().Interactable = true;
            }
            // Listeners are told about the draw only after its animation has finished.
            OnDrawCardEvent(this);
        }

        /// <summary>
        /// emptyDeck is optional. cardBack's renderer is hidden whenever the deck is shown as
        /// empty.
        /// </summary>
        protected void ShowEmptyDeck(bool deckEmpty)
        {
            if (emptyDeck != null)
            {
                emptyDeck.SetActive(deckEmpty);
            }

            cardBack.GetComponent<MeshRenderer>().enabled = !deckEmpty;
        }
        
        /// <summary>
        /// Walks DrawnCards from the newest card to the oldest. Each card is flipped back and slid
        /// to the deck, offset by 0.002 along -z per index. Going backwards keeps index i valid,
        /// because each transfer removes a card from the end of DrawnCards.
        /// </summary>
        protected IEnumerator MoveCardsToDeckAnimation()
        {
            // Sound clamping stays on during the bulk move and is turned off again before the
            // redraw.
            SoundController.Instance.ClampSoundToPlay = true;
            int cardCount = DrawnCards.Count;
            Vector3 posBeforeRefresh = cardGameLayout.DeckHolder.position;
            bool finishRefresh = false;

            for (int i = cardCount - 1; i >= 0; i--)
            {
                CardBehaviour card = DrawnCards[i];
                card.Interactable = false;

                Vector3 posWhenCompleteFlip = (cardGameLayout.DeckHolder.position + card.transform.position) * 0.5f;
                posWhenCompleteFlip.y = card.transform.position.y;
                posWhenCompleteFlip.z = card.transform.position.z - 0.1f;

                Quaternion finalRotation = GameSettings.RightHandLayout ?
                    Quaternion.identity : Quaternion.Euler(0, -360, 0);
                yield return StartCoroutine(card.FlipCardCoroutine(posWhenCompleteFlip,
                    finalRotation,
                    cardGameLayout.RandomDealingDuration.x, cardGameLayout.CardAnimationCurve, null, true));

                Vector3 moveToPos = posBeforeRefresh - new Vector3(0, 0, 0.002f * i);
                // Only the last card handled, the oldest one at index 0, uses half the duration
                // and signals completion. The wait loop below waits on it.
                if (i == 0)
                {
                    ShowEmptyDeck(false);
                    StartCoroutine(card.MoveCardCoroutine(moveToPos
                        , cardGameLayout.RandomDealingDuration.y * 0.5f, cardGameLayout.CardAnimationCurve, true,
                        () => { finishRefresh = true; }));
                }
                else
                {
                    StartCoroutine(card.MoveCardCoroutine(moveToPos
                        , cardGameLayout.RandomDealingDuration.y, cardGameLayout.CardAnimationCurve, true));
                }

                // Passing false keeps the remaining drawn cards from being made interactable while
                // they are being collected.
                TransferCardToNewCardList(card, CardsOnDeck, null, false);
                card.transform.SetParent(cardGameLayout.DeckHolder);
            }

            while (!finishRefresh)
            {
                yield return null;
            }

            // Cards were added newest first, so reversing restores the draw order. For example,
            // drawn A, B, C enter the deck as C, B, A, reverse to A, B, C, and A is drawn again.
            CardsOnDeck.Reverse();
            //draw 1st card
            CardBehaviour firstCardOnDeck = CardsOnDeck[0];
            TransferCardToNewCardList(firstCardOnDeck, DrawnCards, null);
            firstCardOnDeck.Interactable = false;
            firstCardOnDeck.transform.position = cardGameLayout.DeckHolder.position - cardGameLayout.DeckHolder.forward * 0.1f;

            if (GameSettings.RightHandLayout)
            {
                firstCardOnDeck.transform.position -= cardGameLayout.DeckHolder.right * 0.1f;
            }
            else
            {
                firstCardOnDeck.transform.position += cardGameLayout.DeckHolder.right * 0.1f;
            }

            SoundController.Instance.ClampSoundToPlay = false;
            // If only one card had been drawn, the deck is empty again right after this redraw.
            if (CardsOnDeck.Count == 0) //deck becomes empty
            {
                ShowEmptyDeck(true);
            }


            yield return StartCoroutine(
                firstCardOnDeck.DrawnCardAnimation(cardGameLayout.DrawnCardHolder, DrawnCards.Count, 0.5f));
            firstCardOnDeck.Interactable = true;
        }

        /// <summary>
        /// Removes the card from its current list. If that list is DrawnCards, the flag is set and
        /// cards remain, the new top card becomes interactable. The card then joins the new list
        /// and its parent changes only when one is given.
        /// </summary>
        public void TransferCardToNewCardList(CardBehaviour card, List<CardBehaviour> newCardList, Transform newParent = null
            , bool EnableNextDrawnCard = true)
        {
            card.myCardList.Remove(card);
             
            if (EnableNextDrawnCard
                && card.myCardList == DrawnCards
                && DrawnCards.Count > 0)
            {
                CardBehaviour lastDrawnCard = DrawnCards.Last();
                if (lastDrawnCard != null)
                {
                    DrawnCards.Last().Interactable = true;
                }
            }

            newCardList.Add(card);
            card.myCardList = newCardList;
            if (newParent != null)
            {
                card.transform.SetParent(newParent);
            }
        }

        public virtual Vector3 GetSlotPosition(int slot)
        {
            // Slot -1 stands for the drawn pile position, using the same z stacking as drawing.
            // Every other value indexes CardSlots.
            if (slot == -1)
            {
                return cardGameLayout.DrawnCardHolder.position - new Vector3(0, 0, DrawnCards.Count * 0.002f);

            }

            return cardGameLayout.CardSlots[slot];
        }

        protected Vector3 GetMoveUpPosition(Transform cardTransform)
        {
            // The point is lifted 0.35 along the card's forward axis, then tested in viewport
            // coordinates, where 0 to 1 spans the screen.
            Vector3 pos = cardTransform.position + cardTransform.transform.forward * 0.35f;
            Vector3 posInViewport = Camera.main.WorldToViewportPoint(pos);

            // Near the left or right edge (below 0.1 or above 0.9), the point shifts half a unit
            // along the card's right axis.
            if (posInViewport.x < 0.1f)
            {
                pos -= cardTransform.transform.right * 0.5f;
            }
            else if (posInViewport.x > 0.9f)
            {
                pos += cardTransform.transform.right * 0.5f;
            }

            // Below 0.3 or above 0.9 vertically, the point shifts half a unit along the card's up
            // axis.
            if (posInViewport.y < 0.3f)
            {
                pos += cardTransform.transform.up * 0.5f;
            }
            else if (posInViewport.y > 0.9f)
            {
                pos -= cardTransform.transform.up * 0.5f;
            }

            return pos;
        }

        protected virtual void UnblockCards(CardBehaviour card)
        {
            // Each blocked card loses one blocker and unblocks only when its count reaches exactly
            // zero. A card covered by two cards needs both removed first.
            foreach (var blockedCard in card.BlockedCards)
            {
                blockedCard.numberOfBlockerCards--;
                if (blockedCard.numberOfBlockerCards == 0)
                {
                    blockedCard.Unblock();
                }
            }
        }

        public virtual void BlockCard(CardBehaviour cardToBlock, CardBehaviour blockedCard)
        {
            
        }
        
        protected virtual void OnEnable()
        {
            UndoController.OnPressUndoEvent += UndoController_OnPressUndoEvent;
            HintController.OnHintButtonPress += HintController_OnHintButtonPress;
            UIManager.OnChangeUIStateEvent += UIManager_OnChangeUIStateEvent;
            // Counters come from the save when one exists, otherwise from the full allowance. Both
            // paths go through the setters, so the counter events fire here.
            if (PlayerStateController.HasSavedData)
            {
                UndoCount = PlayerStateController.m_CardGameData.UndoCount;
                HintCount = PlayerStateController.m_CardGameData.HintCount;
            }
            else
            {
                UndoCount = UNDO_COUNT;
                HintCount = HINT_COUNT;
            }
            
        }

        protected virtual void OnDisable()
        {
            UndoController.OnPressUndoEvent -= UndoController_OnPressUndoEvent;
            HintController.OnHintButtonPress -= HintController_OnHintButtonPress;
            UIManager.OnChangeUIStateEvent -= UIManager_OnChangeUIStateEvent;
        }

        protected virtual void UndoController_OnPressUndoEvent(CardMove c)
        { }

        protected virtual void HintController_OnHintButtonPress()
        { }

        protected virtual void UIManager_OnChangeUIStateEvent(UIState newstate)
        { }

        protected virtual void LoadDrawCardMove(ref List<CardMove> MoveList, CardMoveData move)
        { }
        
        protected virtual void LoadRefreshDeckMove(ref List<CardMove> MoveList, CardMoveData move)
        {
             // The base version rebuilds only refresh moves. Draw and game moves are left to
             // subclass overrides.
             MoveList.Add(new RefreshDeckMove(this));
        }

        protected virtual void LoadValidGameMove(ref List<CardMove> MoveList, CardMoveData move)
        { }

        protected void LoadUndoData(List<CardMoveData> data, List<CardMove> MoveList)
        {
            // Each saved move is sent to a loader by MoveType. Anything that is neither a draw nor
            // a refresh is treated as a game move, and every loader appends to the same MoveList.
            foreach (var move in data)
            {
                if (move.MoveType == MoveType.DrawCard)
                {
                    LoadDrawCardMove(ref MoveList, move);
                }
                else if (move.MoveType == MoveType.RefreshDeck)
                {
                    LoadRefreshDeckMove(ref MoveList, move);
                }
                else
                {
                    LoadValidGameMove(ref MoveList, move);
                }
            }
        }

        /// <summary>
        /// Sets the click listener once, however often it is called. CallAutoCompleteCoroutine
        /// removes it after one click, so each enable allows one run.
        /// </summary>
        public void EnableAutoCompleteUI()
        {
            if (autoCompleteController != null)
            {
                autoCompleteController.AutoCompleteButton.onClick.RemoveListener(CallAutoCompleteCoroutine);
                autoCompleteController.AutoCompleteButton.onClick.AddListener(CallAutoCompleteCoroutine);
                // The button animation is triggered on every call, even when the listener was
                // already set.
                autoCompleteController.TriggerAutoCompleteButtonAnimation();
            }
        }

        void CallAutoCompleteCoroutine()
        {
            // The listener is removed before the coroutine starts, so further clicks during a run
            // start nothing.
            autoCompleteController.AutoCompleteButton.onClick.RemoveListener(CallAutoCompleteCoroutine);
            StartCoroutine(Autocomplete());
        }

        protected virtual IEnumerator Autocomplete()
        {
            // The base version only logs an error. Subclasses supply the real sequence.
            Debug.LogError("Not implemented yet");
            yield return null;
        }

        public virtual bool CheckForAutocomplete()
        {
            // The base version never reports autocomplete as available.
            return false;
        }
    }
}
