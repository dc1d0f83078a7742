/*
 * Runs a card game in which 28 cards are dealt into slots linked by blocker relations, and the
 * player clears cards by removing any unblocked card worth 13 alone, or two unblocked cards whose
 * values total 13, onto a pile. Taps and drags are checked with CheckSelectedCards or IsValidMove
 * and then start KingCardSequence or ValidMoveSequence. Those coroutines record ValidMoveInfo
 * entries for undo, animate the cards to the pile, unblock covered cards and raise
 * OnCardMoveToPileEvent, which checks for a win or an autocomplete chance. The isCardMoving flag
 * gates input while any of these animations run, and firstSelectedCard and secondSelectedCard hold
 * the tap selection between calls. Dealing runs DealCardsSequence, then AssignCardsOnTable from a
 * new deck or saved data, then the animations. Hints and autocomplete simulate play over copies of
 * the table with parallel blocker counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Pyramid logic.
/// </summary>
public class PyramidLogic : CardGameFramework.CardGamelogic
{
    /// <summary>
    /// The pyramid card data.
    /// </summary>
    public static CardGameFramework.PyramidCardGameData pyramidCardData;

    /// <summary>
    /// The first selected card.
    /// </summary>
    private CardGameFramework.CardBehaviour firstSelectedCard;
    /// <summary>
    /// The second selected card.
    /// </summary>
    private CardGameFramework.CardBehaviour secondSelectedCard;

    /// <summary>
    /// The index of the card.
    /// </summary>
    protected int cardIndex;

    /// <summary>
    /// The card position after drawn.
    /// </summary>
    protected Vector3 CardPositionAfterDrawn;

    /// <summary>
    /// The card position before deal.
    /// </summary>
    protected Vector3 CardPositionBeforeDeal;

    /// <summary>
    /// The position when complete flip.
    /// </summary>
    protected Vector3 posWhenCompleteFlip;

    /// <summary>
    /// The offset.
    /// </summary>
    protected Vector3 offset;

    /// <summary>
    /// When true, GetValidCollideCard also treats the top drawn card as a drop target, so a dragged
    /// table card can pair with it.
    /// </summary>
    private bool isClassicMode = true;

	/// <summary>
	/// Raises the UIM anager_ on change UI state event.
	/// </summary>
	/// <param name="newState">New state.</param>
    override protected void UIManager_OnChangeUIStateEvent(UIState newState)
	{
		// HOME_OVERLAY sets timeScale to 0, which halts time-scaled animation and WaitForSeconds
		// waits. GAME and HOME set it back to 1. Any other state leaves timeScale as it is.
		if(newState == UIState.HOME_OVERLAY)
		{
			Time.timeScale = 0.0f;
		}
		else if(newState == UIState.GAME || newState == UIState.HOME)
		{
			Time.timeScale = 1.0f;
		}
	}

    /// <summary>
    /// Raises the undo controller on press undo event event.
    /// </summary>
    /// <param name="obj">Object.</param>
    override protected void UndoController_OnPressUndoEvent(CardGameFramework.CardMove obj)
	{
        // An undo changes the board, so a pending single tap selection is dropped rather than left
        // highlighted against cards that may have moved.
        if (firstSelectedCard != null)
        {
            firstSelectedCard.UnSelected();
            firstSelectedCard = null;
        }
    }

    /// <summary>
    /// Pressing hint drops any pending tap selection, so the hint animation does not start from a
    /// highlighted card.
    /// </summary>
    override protected void HintController_OnHintButtonPress()
    {
        if (firstSelectedCard != null)
        {
            firstSelectedCard.UnSelected();
            firstSelectedCard = null;
        }

        // Runs the undo handler's deselect step as well; that handler never reads its argument, so
        // null does not matter to it.
        UndoController_OnPressUndoEvent(null);
    }

	/// <summary>
	/// Ons the end drag card.
	/// </summary>
	/// <param name="card">Card.</param>
	public override void OnEndDragCard(CardGameFramework.CardBehaviour card)
    {
        // Drops are ignored while another move or deal animation holds isCardMoving.
        if (isCardMoving)
        {
            return;
        }

        // A card worth 13 needs no partner, so dropping it anywhere removes it at once, without
        // looking for a target.
        if (card.GetCard().GetCardIntValue() == 13)
        {
            StartCoroutine(KingCardSequence(card));
            return;
        }

		// collideCard is set only to an overlapped card that also forms a valid pair. The returned
		// hasCollide only reports whether the drag overlapped any movable card.
		CardGameFramework.CardBehaviour collideCard;
		bool hasCollide = GetValidCollideCard(card, out collideCard);

		// The valid-target case runs first. The two failing cases below differ only in the
		// feedback they give.
		if(CheckCollideCard(card, collideCard))
		{
			StartCoroutine(ValidMoveSequence(card, collideCard));
		}
		else
		{
			// The card touched a playable card that is not a valid partner, so it plays the shake
			// animation in place; with no overlap at all it slides back to its slot.
			if(hasCollide)
			{
				// Marks the card as animating before the invalid feedback starts.
				card.isInTransition = true;
				Debug.Log("collide with card can move");
				card.PlayInvalidAnimation(AnimationHashID.DragCardTrigger);
			}
			else
			{
				card.isInTransition = true;
                card.MoveBackToOriginalPosition();
            }
	
			// Both failing paths raise the invalid-move event.
			OnInvalidMoveEvent(this);
		}
    }

	/// <summary>
	/// Checks the collide card.
	/// </summary>
	/// <returns><c>true</c>, if collide card was checked, <c>false</c> otherwise.</returns>
	/// <param name="dragCard">Drag card.</param>
	/// <param name="collideCard">Collide card.</param>
	private bool CheckCollideCard(CardGameFramework.CardBehaviour dragCard, CardGameFramework.CardBehaviour collideCard)
	{
		// A null target means GetValidCollideCard found no overlapping card that forms a valid
		// pair.
		if(collideCard == null)
		{
			return false;
		}

		// The target must be unblocked and must satisfy the dragged card's own pairing rule; the
		// order of the two tests does not change the result.
		if(collideCard.CanMove() && dragCard.IsValidMove(collideCard.GetCard()))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Gets the valid collide card.
	/// </summary>
	/// <returns><c>true</c>, if valid collide card was gotten, <c>false</c> otherwise.</returns>
	/// <param name="dragCard">Drag card.</param>
	/// <param name="collideCard">Collide card.</param>
	private bool GetValidCollideCard(CardGameFramework.CardBehaviour dragCard, out CardGameFramework.CardBehaviour collideCard)
	{
		// foundUnblockedCard records any overlap with a movable card. collideCardIndex records the
		// first overlapping card that is also a valid partner, and stays -1 when there is none.
		bool foundUnblockedCard = false;
		bool foundLastCard = false;
		int collideCardIndex = -1;

        // The top drawn card is appended to CardsOnTable only for this search and removed again
        // before returning. The count is read after the append so the loop includes it.
        if (isClassicMode && DrawnCards.Count > 0)
        {
            foundLastCard = true;
            CardsOnTable.Add(DrawnCards.Last());
        }

		int cardsOnTableCount = CardsOnTable.Count;

		// Scans table cards in list order, skipping the dragged card itself.
		for(int i=0; i<cardsOnTableCount; i++)
		{
			if(CardsOnTable[i] == dragCard)
			{
				continue;
			}

			// The first movable, overlapping card sets the overlap flag. This branch does not skip
			// the card, so it still goes on to the pairing test below.
			if(!foundUnblockedCard && CardsOnTable[i].CanMove() && dragCard.IsCollide(CardsOnTable[i]))
			{
				foundUnblockedCard = true;
			}
			else if(CardsOnTable[i] == null || !CardsOnTable[i].CanMove())
			{
				continue;
			}
				
			// The first card that is both a valid partner and overlapping wins, and the search
			// stops. For example, if a dragged 5 overlaps a movable 8 that comes earlier in the
			// list than a movable 8 further on, the earlier one is chosen.
			if(dragCard.IsValidMove(CardsOnTable[i].GetCard()))
			{
				if(dragCard.IsCollide(CardsOnTable[i]))
				{
					collideCardIndex = i;
					break;
				}
			}
		}

		collideCard = (collideCardIndex == -1 ? null: CardsOnTable[collideCardIndex]);

		// Removes the last entry, which is the drawn card appended above, leaving CardsOnTable as
		// the caller had it.
		if(foundLastCard)
		{
			CardsOnTable.Remove(CardsOnTable.Last());
		}

		// Returns the overlap flag, not whether a valid partner was found; the partner comes back
		// through collideCard.
		return foundUnblockedCard;
	}

	/// <summary>
	/// Ons the tap card.
	/// </summary>
	/// <param name="card">Card.</param>
	public override void OnTapCard(CardGameFramework.CardBehaviour card)
    {
        // Taps are ignored while a move animation runs.
        if (isCardMoving)
        {
            return;
        }

        // Blocked cards cannot be selected.
        if (!card.CanMove())
		{
			return;
		}

		// Tapping the already selected card toggles the selection off.
		if(card == firstSelectedCard)
		{
            SoundController.Instance.PlayUnselectCardSound();
            firstSelectedCard.UnSelected();
            firstSelectedCard = null;
            return;
		}

		// With nothing selected, the tap becomes the first selection. It is tested alone at once:
		// with a null second card the sum is just its value, so only a card worth 13 (13 + 0) is
		// removed right away.
		if(firstSelectedCard == null)
		{
			firstSelectedCard = card;
            if (CheckSelectedCards(firstSelectedCard.GetCard(), null))
            {
                StartCoroutine(KingCardSequence(card));
                // The coroutine keeps its own reference, so the selection field is cleared
                // immediately and no highlight remains.
                firstSelectedCard = null;
                return;
            }

			// A card that cannot clear alone stays highlighted and waits for a partner tap.
			SoundController.Instance.PlayTapCardSound();
			firstSelectedCard.Selected();
			return;
		}

		if(firstSelectedCard == card)
		{
			return;
		}

		// The second slot is filled only while it is empty.
		if(secondSelectedCard == null)
		{
			secondSelectedCard = card;
			secondSelectedCard.Selected();
		}
			
		// Two values totalling 13 clear together, for example 6 and 7, or 1 and 12.
		if(CheckSelectedCards(firstSelectedCard.GetCard(), secondSelectedCard.GetCard()))
		{	
			StartCoroutine(ValidMoveSequence(firstSelectedCard, secondSelectedCard));
			// Both fields are cleared at once because the coroutine holds its own references to
			// the two cards.
			firstSelectedCard = null;
			secondSelectedCard = null;
		}
		else
		{
			// On a failed pair both cards shake. Deselection waits until each shake animation
			// finishes, and each handler then deselects and clears whatever card its field holds
			// at that moment.
			OnInvalidMoveEvent(this);
			secondSelectedCard.PlayInvalidAnimation(AnimationHashID.TapCardTrigger);
			firstSelectedCard.PlayInvalidAnimation(AnimationHashID.TapCardTrigger);
			firstSelectedCard.FinishAnimationEvent += () =>
			{
				if (firstSelectedCard != null)
				{
					firstSelectedCard.UnSelected();
				}
			
				firstSelectedCard = null;
			};
			secondSelectedCard.FinishAnimationEvent += () =>
			{
				if (secondSelectedCard != null)
				{
					secondSelectedCard.UnSelected();
				}
				
				secondSelectedCard = null;
			};
		}
    }

	/// <summary>
	/// Raises the invalid move event event.
	/// </summary>
	/// <param name="cgl">Cgl.</param>
	override protected void OnInvalidMoveEvent(CardGameFramework.CardGamelogic cgl)
	{
		base.OnInvalidMoveEvent(cgl);
	}

	/// <summary>
	/// Checks the selected cards.
	/// </summary>
	/// <returns><c>true</c>, if selected cards was checked, <c>false</c> otherwise.</returns>
	/// <param name="firstCard">First card.</param>
	/// <param name="secondCard">Second card.</param>
	virtual protected bool CheckSelectedCards(CardGameFramework.Card firstCard, CardGameFramework.Card secondCard)
    {
        // A null card counts as 0, so passing one card and null tests whether that card alone is
        // worth 13.
        int firstCardValue = 0;
        int secondCardValue = 0;

        if (firstCard != null)
        {
            firstCardValue = firstCard.GetCardIntValue();
        }

        if (secondCard != null)
        {
            secondCardValue = secondCard.GetCardIntValue();
        }

        // The pair is valid when the values total exactly 13; for example, 4 and 9 give 13, while
        // 4 and 8 give 12 and fail.
        return (firstCardValue + secondCardValue) == 13;
    }


    /// <summary>
    /// Kings the card sequence.
    /// </summary>
    /// <returns>The card sequence.</returns>
    /// <param name="card">Card.</param>
    /// <param name="autocomplete">If set to <c>true</c> autocomplete.</param>
    IEnumerator KingCardSequence(CardGameFramework.CardBehaviour card, bool autocomplete = false)
    {
        // Removes a single card worth 13. The same path serves taps, drags and autocomplete;
        // autocomplete skips the lift and particle effect.
        SoundController.Instance.PlaySound(SoundController.Instance.cardMatchSound,0.05f);
        OnValidMoveEvent(this);
        card.Selected();
        // Input stays blocked from here until the card has landed and the cards it covered have
        // been unblocked.
        isCardMoving = true;
        // The card joins the pile list before it animates, and its pile position follows the pile
        // count at that moment.
        TransferCardToNewCardList(card, CardsOnPile, cardGameLayout.GetTopPileTransform(0));
        card.positionOnPile = GetCardPilePosition();
        card.Interactable = false;

        Vector3 moveUpPosition = GetMoveUpPosition(card.transform);

        // The first undo entry is the card's own slot with zero offset. UndoCoroutine replays
        // entries from last to first, so this entry is the final stop and returns the card exactly
        // onto its slot.
        ValidMoveInfo info = new ValidMoveInfo(card.CardSlot, Vector3.zero);
        card.validMoveInfo.Add(info);

        if (autocomplete == false)
        {
            yield return StartCoroutine(card.MoveCardCoroutine(moveUpPosition));

            yield return StartCoroutine(CardGameFramework.CardGameParticles.Instance.StartShowCardParticle(card));
        }

        ValidPyramidCardMove move = new ValidPyramidCardMove();

        // The second entry stores the lifted position relative to the slot. For a slot at (1, 2,
        // 0) and a lifted card at (1, 2.3, 0), the offset is (0, 0.3, 0), so undo first returns
        // the card to that raised spot.
        Vector3 slotPosition = GetSlotPosition(card.CardSlot);
        Vector3 offset = card.transform.position - slotPosition;

        card.validMoveInfo.Add(new ValidMoveInfo(card.CardSlot, offset));
        // Stores the move with the card's move info and the cards it covers, so an undo can
        // restore position and blocking together.
        move.AddValidCardHistory(card, card.validMoveInfo, card.BlockedCards);

		// The undo controller may be absent; the move is then simply not recorded.
		if(UndoController.Instance != null)
		{
            UndoController.Instance.MoveList.Add(move);
        }
        
        // The pile position is read again before the move and again after it, so the final snap
        // uses the pile transform as it is when the animation ends.
        card.positionOnPile = GetCardPilePosition();

		yield return StartCoroutine( card.MoveCardCoroutine(card.positionOnPile, 0.2f, null, true, null, 0f, 0.1f));

		card.positionOnPile = GetCardPilePosition();
		card.transform.position = card.positionOnPile;
        CardGameFramework.CardGameParticles.Instance.ShowOnPileParticle(card.positionOnPile);
        // Cards that were covered by this card are released only after it has landed.
        UnblockCards(card);

        isCardMoving = false;

        // isCardMoving is already false here, so the win and autocomplete checks in the event run
        // with input open.
        OnCardMoveToPileEvent(this);

        card.UnSelected();
    }

    /// <summary>
    /// Valids the move sequence.
    /// </summary>
    /// <returns>The move sequence.</returns>
    /// <param name="firstCard">First card.</param>
    /// <param name="secondCard">Second card.</param>
    /// <param name="autocomplete">If set to <c>true</c> autocomplete.</param>
    private IEnumerator ValidMoveSequence(CardGameFramework.CardBehaviour firstCard, CardGameFramework.CardBehaviour secondCard, bool autocomplete = false)
    {
        // Removes a matched pair. firstCard is the one that travels beside secondCard, and then
        // both rise and go to the pile together.
        SoundController.Instance.PlayValidMoveSound();
        OnValidMoveEvent(this);
        isCardMoving = true;

		// Both cards join the pile list before any animation, and each card's pile depth is read
		// right after its own transfer.
		TransferCardToNewCardList(firstCard, CardsOnPile, cardGameLayout.GetTopPileTransform(0));
		firstCard.positionOnPile = GetCardPilePosition();
		firstCard.Interactable = false;

		TransferCardToNewCardList(secondCard, CardsOnPile, cardGameLayout.GetTopPileTransform(0));
		secondCard.positionOnPile = GetCardPilePosition();
		secondCard.Interactable = false;

		// As in KingCardSequence, the earliest undo entry sends firstCard back onto its own slot
		// with zero offset.
		ValidMoveInfo info = new ValidMoveInfo (firstCard.CardSlot, Vector3.zero);
		firstCard.validMoveInfo.Add (info);

		// firstCard slides to the side of secondCard that is closer to it, and the sequence waits
		// for it to arrive before the lift.
		Vector3 moveToPos = GetPositionNextToMatchedCard (firstCard, secondCard);
		yield return StartCoroutine (firstCard.MoveCardCoroutine (moveToPos));

		Vector3 card1Pos = GetMoveUpPosition (firstCard.transform);
		Vector3 card2Pos = GetMoveUpPosition (secondCard.transform);

		bool card1Finish = false;
		bool card2Finish = false;

		// The offset of the beside-the-match spot from firstCard's own slot lets undo retrace that
		// spot before the final return.
		Vector3 slotPosition = GetSlotPosition(firstCard.CardSlot);
		Vector3 offset = firstCard.transform.position - slotPosition;
		ValidMoveInfo firstCardInfo = new ValidMoveInfo(firstCard.CardSlot, offset);
		firstCard.validMoveInfo.Add(firstCardInfo);

		// Both lifts run in parallel with the same 0.2 duration, and each callback sets its own
		// flag.
		StartCoroutine(firstCard.MoveCardCoroutine(card1Pos, 0.2f, null, true, () =>
			{
				card1Finish = true;
			}, 0f, 0f));

		ValidMoveInfo secondCardInfo = new ValidMoveInfo(secondCard.CardSlot, Vector3.zero);
		secondCard.validMoveInfo.Add(secondCardInfo);

		StartCoroutine(secondCard.MoveCardCoroutine(card2Pos, 0.2f, null, true, () =>
			{
				card2Finish = true;
			}, 0f, 0f));

		// This wait ends as soon as either lift reports completion.
		while(!card1Finish && !card2Finish)
		{
			yield return null;
		}

		// The flags are reset so that the particle wait below starts clean.
		card2Finish = card1Finish = false;

		SoundController.Instance.PlaySoundWithDelay(SoundController.Instance.audioSource, SoundController.Instance.cardMatchSound,0.2f,0.05f);

        // Particle effects are skipped during autocomplete to keep that chain quick.
        if (autocomplete == false)
        {
            StartCoroutine(CardGameFramework.CardGameParticles.Instance.StartShowCardParticle(firstCard, () =>
                {
                    card1Finish = true;

                }, 1));

            StartCoroutine(CardGameFramework.CardGameParticles.Instance.StartShowCardParticle(secondCard, () =>
                {
                    card2Finish = true;
                }, 2));


            // The loop ends when both particle effects have finished, so no late callback sets a
            // flag after the reset below.
            while (!card1Finish || !card2Finish)
            {
                yield return null;
            }
        }

		card2Finish = card1Finish = false;

		// Both later offsets are measured from the matched card's slot. For a matched slot at x =
		// 2 and firstCard at x = 2.5, the offset is x = 0.5, so undo returns firstCard to the same
		// place beside that slot.
		int matchedCardSlot = secondCard.CardSlot;

		slotPosition = GetSlotPosition(matchedCardSlot);

		Vector3 offset1 = firstCard.transform.position - slotPosition;
		firstCard.validMoveInfo.Add(new ValidMoveInfo(matchedCardSlot, offset1));

		Vector3 offset2 = secondCard.transform.position - slotPosition;
		secondCard.validMoveInfo.Add(new ValidMoveInfo(matchedCardSlot, offset2));

		// One undo move holds both cards, with secondCard's history stored before firstCard's.
		ValidPyramidCardMove move = new ValidPyramidCardMove ();
		move.AddValidCardHistory (secondCard, secondCard.validMoveInfo, secondCard.BlockedCards);
		move.AddValidCardHistory (firstCard, firstCard.validMoveInfo, firstCard.BlockedCards);

		if (UndoController.Instance != null)
		{
			UndoController.Instance.MoveList.Add (move);
		}

        // Both cards take the pile's current x and y but keep the z from their own transfer, so
        // their stacking order on the pile is preserved.
        Vector3 pilePos = GetCardPilePosition();
        firstCard.positionOnPile = new Vector3(pilePos.x, pilePos.y, firstCard.positionOnPile.z);
        secondCard.positionOnPile = new Vector3(pilePos.x, pilePos.y, secondCard.positionOnPile.z);

        StartCoroutine (firstCard.MoveCardCoroutine (firstCard.positionOnPile, 0.2f, null, true, () =>
            {
                card1Finish = true;
                
            }, 0f, 0.1f));

		StartCoroutine (secondCard.MoveCardCoroutine (secondCard.positionOnPile, 0.2f, null, true, () =>
            {
                card2Finish = true;
            }, 0f, 0.1f));

        // The orientation is captured before the final flight so that a change during the
        // animation can be detected.
        ScreenOrientation curOrientation = OrientationController.CurrentScreenOrientation;

        // This wait ends once either card reports arrival.
        while (!card1Finish && !card2Finish)
		{
			yield return null;
		}

        // After a rotation the pile transform has moved, so both cards are snapped to the
        // recomputed pile position instead of staying where the old flight ended.
        if (OrientationController.CurrentScreenOrientation != curOrientation)
        {
            pilePos = GetCardPilePosition();
            firstCard.positionOnPile = new Vector3(pilePos.x, pilePos.y, firstCard.positionOnPile.z);
            firstCard.transform.position = firstCard.positionOnPile;
            secondCard.positionOnPile = new Vector3(pilePos.x, pilePos.y, secondCard.positionOnPile.z);
            secondCard.transform.position = secondCard.positionOnPile;
        }

        // Cards covered by either card are released only after both have landed.
        UnblockCards (firstCard);
        UnblockCards (secondCard);

        firstCard.UnSelected();
        secondCard.UnSelected();

        // Unlike KingCardSequence, the event is raised while isCardMoving is still true.
        OnCardMoveToPileEvent (this);
		isCardMoving = false;
    }

	/// <summary>
	/// Raises the card move to pile event event.
	/// </summary>
	/// <param name="cgl">Cgl.</param>
	override protected void OnCardMoveToPileEvent(CardGameFramework.CardGamelogic cgl)
	{
		// The base handler runs first; the game then checks for a win or an offer to autocomplete.
		base.OnCardMoveToPileEvent(cgl);

		// An empty table means every pyramid card has been cleared, so the game is won and the
		// autocomplete check is skipped.
		if(CardsOnTable.Count == 0)
		{
			OnGameWin(this);
            return;
		}

        if (CheckForAutocomplete())
        {
            EnableAutoCompleteUI();
        }
    }

    public override void OnGameWin(CardGameFramework.CardGamelogic cgl)
    {
        // gameWinCount is static, so the count carries across games rather than resetting per
        // round.
        CardGameFramework.CardGamelogic.gameWinCount++;

        // Exactly on the second win, and only if the app is not yet rated, the rating screen
        // replaces the win screen. Every other win shows the win screen.
        if (CardGameFramework.CardGamelogic.gameWinCount == 2 && !AppRating.IsAppRated)
        {
            UIManager.Instance.ChangeState(UIState.GAME_RATING);
        }
        else
        {
            UIManager.Instance.ChangeState(UIState.GAME_WIN);
        }

        // The base win handling runs after the UI state has changed.
        base.OnGameWin(cgl);
    }

	/// <summary>
	/// Checks for autocomplete.
	/// </summary>
	public override bool CheckForAutocomplete()
    {
        // Simulates greedy play to decide whether the rest of the game can be cleared without any
        // choices.
        if (GameModeManager.currentGameMode == GameModeManager.GameMode.Strategy)
        {
            // In Strategy mode the simulation is skipped when too many table cards remain.
            if (CardsOnTable.Count >= Constants.AutocompleteStrategyMax)
            {
                return false;
            }
        }

        // The simulation works on a copied list plus a parallel list of blocker counts at matching
        // indices, so CardsOnTable itself is never changed here.
        List<CardGameFramework.CardBehaviour> cardsToCheck = new List<CardGameFramework.CardBehaviour>();
        cardsToCheck = CardsOnTable.ToArray().ToList();

		List<int> allBlockers = new List<int>();

		foreach (CardGameFramework.CardBehaviour card in cardsToCheck)
		{
			allBlockers.Add(card.numberOfBlockerCards);
		}

        // In Classic mode the top drawn card joins the simulation with zero blockers, so it can be
        // paired too.
        if (GameModeManager.currentGameMode == GameModeManager.GameMode.Classic)
        {
            if (DrawnCards.Count > 0)
            {
                cardsToCheck.Add(DrawnCards[DrawnCards.Count - 1]);
                allBlockers.Add(0);
            }
        }

        List<CardGameFramework.CardBehaviour> checkedMatches = new List<CardGameFramework.CardBehaviour>();
        List<CardGameFramework.CardBehaviour> currentMatches = new List<CardGameFramework.CardBehaviour>();

		// With no move at all there is nothing to autocomplete.
		if (!FindMoves(cardsToCheck, allBlockers, ref currentMatches))
		{
			return false;
		}

        // Each round removes one card worth 13 or one pair, lowers the blocker counts of the cards
        // it covered, and searches again. The loop ends when no move remains.
        while (currentMatches.Count > 0)
        {
            bool foundKing = false;
			//start removing cards
			foreach (CardGameFramework.CardBehaviour possibleKing in currentMatches)
			{

				// A removed 13 lowers the count of each card in its BlockedCards by one. It is
				// then removed from both lists at the same index so that they stay aligned.
				if (possibleKing.GetCard().GetCardIntValue() == 13)
				{
					foreach (CardGameFramework.CardBehaviour block in possibleKing.BlockedCards)
					{
						allBlockers[cardsToCheck.IndexOf(block)]--;
					}
                    allBlockers.RemoveAt(cardsToCheck.IndexOf(possibleKing));
					cardsToCheck.Remove(possibleKing);
					foundKing = true;
				}
			}
			if (foundKing)
			{
				currentMatches.Clear ();
				FindMoves(cardsToCheck, allBlockers, ref currentMatches);
			}
			else
			{
				if (currentMatches.Count > 0)
				{
					// When no 13 is available, the first pair FindMoves reported is removed.
					CardGameFramework.CardBehaviour card0 = currentMatches[0];
					CardGameFramework.CardBehaviour card1 = currentMatches[1];

					// If either card was already removed earlier in this simulation, the result is
					// false; this ends the loop instead of repeating a move.
					if (checkedMatches.Contains(card0) || checkedMatches.Contains(card1))
					{
						return false;
					}

					checkedMatches.Add(card0);
					checkedMatches.Add(card1);

					foreach (CardGameFramework.CardBehaviour block in card0.BlockedCards)
					{
						allBlockers[cardsToCheck.IndexOf(block)]--;
					}
					foreach (CardGameFramework.CardBehaviour block in card1.BlockedCards)
					{
						allBlockers[cardsToCheck.IndexOf(block)]--;
					}
					// Each card's index is read while it is still in cardsToCheck, and the blocker
					// entry is removed before the card so that both lists shrink in step.
					allBlockers.RemoveAt(cardsToCheck.IndexOf(card0));
					cardsToCheck.Remove(card0);
                    allBlockers.RemoveAt(cardsToCheck.IndexOf (card1));
					cardsToCheck.Remove(card1);
				}
                currentMatches.Clear();
                FindMoves(cardsToCheck, allBlockers, ref currentMatches);

            }
        }

        // Success only if nothing is left. For example, with an unblocked 13, 6 and 7, the 13 goes
        // first, then the 6 and 7 pair, leaving the list empty and returning true.
        if (cardsToCheck.Count > 0)
        {
            return false;
        }

        return true;
    }

    public void AutocompleteButton ()
    {
        // Starts the animated autocomplete, typically offered after CheckForAutocomplete
        // succeeded.
        StartCoroutine(Autocomplete());
    }

    /// <summary>
    /// Autocomplete this instance.
    /// </summary>
    override protected IEnumerator Autocomplete()
    {
        // Repeats the CheckForAutocomplete simulation, but plays each chosen move for real and
        // waits for its animation before updating the simulated lists.
        List<CardGameFramework.CardBehaviour> cardsToCheck = new List<CardGameFramework.CardBehaviour>();
        cardsToCheck = CardsOnTable.ToArray().ToList();

        List<int> allBlockers = new List<int>();

        foreach (CardGameFramework.CardBehaviour card in cardsToCheck)
        {
            allBlockers.Add(card.numberOfBlockerCards);
        }

        if (GameModeManager.currentGameMode == GameModeManager.GameMode.Classic)
        {
            if (DrawnCards.Count > 0)
            {
                cardsToCheck.Add(DrawnCards[DrawnCards.Count - 1]);
                allBlockers.Add(0);
            }
        }

        List<CardGameFramework.CardBehaviour> currentMatches = new List<CardGameFramework.CardBehaviour>();

        FindMoves(cardsToCheck, allBlockers, ref currentMatches);

        while (currentMatches.Count > 0)
        {
            bool foundKing = false;
            //start removing cards
            foreach (CardGameFramework.CardBehaviour possibleKing in currentMatches)
            {

                if (possibleKing.GetCard().GetCardIntValue() == 13)
                {
                    // The sequence runs with autocomplete set, which skips the lift and particle
                    // effect, and the bookkeeping below waits until the card has reached the pile.
                    yield return StartCoroutine(KingCardSequence(possibleKing, true));

                    foreach (CardGameFramework.CardBehaviour block in possibleKing.BlockedCards)
                    {
                        allBlockers[cardsToCheck.IndexOf(block)]--;
                    }
                    allBlockers.RemoveAt(cardsToCheck.IndexOf(possibleKing));
                    cardsToCheck.Remove(possibleKing);
                    foundKing = true;
                }
            }
            if (foundKing)
            {
                currentMatches.Clear();
                FindMoves(cardsToCheck, allBlockers, ref currentMatches);
            }
            else
            {
                if (currentMatches.Count > 0)
                {
                    CardGameFramework.CardBehaviour card0 = currentMatches[0];
                    CardGameFramework.CardBehaviour card1 = currentMatches[1];
                    // The pair is animated first; the blocker counts and lists are updated only
                    // after it finishes.
                    yield return StartCoroutine(ValidMoveSequence(card0, card1, true));

                    foreach (CardGameFramework.CardBehaviour block in card0.BlockedCards)
                    {
                        allBlockers[cardsToCheck.IndexOf(block)]--;
                    }
                    foreach (CardGameFramework.CardBehaviour block in card1.BlockedCards)
                    {
                        allBlockers[cardsToCheck.IndexOf(block)]--;
                    }
                    allBlockers.RemoveAt(cardsToCheck.IndexOf(card0));
                    cardsToCheck.Remove(card0);
                    allBlockers.RemoveAt(cardsToCheck.IndexOf(card1));
                    cardsToCheck.Remove(card1);
                    
                }

                currentMatches.Clear();
                FindMoves(cardsToCheck, allBlockers, ref currentMatches);

            }
        }
    }


    /// <summary>
    /// Finds the moves.
    /// </summary>
    /// <returns><c>true</c>, if moves was found, <c>false</c> otherwise.</returns>
    /// <param name="ListToCheck">List to check.</param>
    /// <param name="numberOfBlockers">Blocker numbers.</param>
    /// <param name="hints">Hints.</param>
    public bool FindMoves(List<CardGameFramework.CardBehaviour> ListToCheck, List<int> numberOfBlockers, ref List<CardGameFramework.CardBehaviour> hints)
	{
		// numberOfBlockers must be parallel to ListToCheck, index for index. Results are appended
		// to hints; callers clear hints between calls.
		int listSize = ListToCheck.Count;
		bool foundMatched = false;

        List<CardGameFramework.CardBehaviour> unblockedCards = new List<CardGameFramework.CardBehaviour>();

		//find the unblocked cards
		for (int i = listSize - 1; i >= 0; i--)
			if (numberOfBlockers[i] == 0)
			{
				if (ListToCheck[i].GetCard().GetCardIntValue() == 13)
				{
					foundMatched = true;
					hints.Add(ListToCheck[i]);
					return foundMatched;
				}
				unblockedCards.Add(ListToCheck[i]);
			}
		//find if we have two cards that together add to 13 among the unblocked cards.
		listSize = unblockedCards.Count;
		// Every pair totalling 13 is appended, in order j then i. For unblocked values [4, 9, 6,
		// 7], hints becomes 7, 6, 9, 4, and callers take the first two.
		for (int j = listSize - 1; j >= 1; j--)
		{
			int firstCardValue = unblockedCards[j].GetCard().GetCardIntValue();
			for (int i = j - 1; i >= 0; i--)
			{
				int secondCardValue = unblockedCards[i].GetCard().GetCardIntValue();
				{
					if ((firstCardValue + secondCardValue) == 13)
					{
						foundMatched = true;
						hints.Add(unblockedCards[j]);
						hints.Add(unblockedCards[i]);
					}
				}
			}
		}
		return foundMatched;
	}

    /// <summary>
    /// Gets the position next to matched card.
    /// </summary>
    /// <returns>The position next to matched card.</returns>
    /// <param name="cardToMove">Card to move.</param>
    /// <param name="matchedCard">Matched card.</param>
    /// <param name="m_offset">M offset.</param>
    public Vector3 GetPositionNextToMatchedCard(CardGameFramework.CardBehaviour cardToMove, CardGameFramework.CardBehaviour matchedCard, float m_offset = 1)
	{
		// The target keeps the matched card's y and sits 0.002 lower in z, the same step used
		// between pile cards; only x is chosen below.
		Vector3 m_position = matchedCard.transform.position - new Vector3(0.0f, 0.0f, 0.002f);
		Vector3 offset = new Vector3(cardGameLayout.GetHorizontalSpaceBetweenEachCard(), 0.0f, 0.0f);

		// The candidates are one card spacing (times m_offset) to the left and to the right of the
		// matched card.
		Vector3 spawnPosition1 = matchedCard.transform.position - (offset * m_offset);
 
		Vector3 spawnPosition2 = matchedCard.transform.position + (offset * m_offset) ;




		float dis1 = Vector3.Distance(cardToMove.transform.position, spawnPosition1);
		float dis2 = Vector3.Distance(cardToMove.transform.position, spawnPosition2);

		// The nearer candidate wins, and a tie goes to the left one. With the match at x = 0, a
		// spacing of 1 and the moving card at x = -3, the distances are 2 and 4, so x = -1.
		m_position.x = dis1 > dis2 ? spawnPosition2.x : spawnPosition1.x;


		return m_position;
	}


	/// <summary>
	/// Raises the restart game event event.
	/// </summary>
	/// <param name="cgl">Cgl.</param>
	override protected void OnRestartGameEvent(CardGameFramework.CardGamelogic cgl)
	{
		// Refresh state, the empty-deck display, and the hint and undo allowances are reset before
		// the base restart runs.
		isRefreshingDeck = false;
		ShowEmptyDeck(false);
        HintCount = HINT_COUNT;
        UndoCount = UNDO_COUNT;
		base.OnRestartGameEvent(cgl);
	}

	/// <summary>
	/// Draws the card.
	/// </summary>
	public override void DrawCard()
	{
		// Drawing is ignored during a deck refresh or while any move animates.
		if(isRefreshingDeck || isCardMoving)
		{
			return;
		}

        // A pending table selection is dropped so it cannot be paired with a card chosen after the
        // draw.
        if (firstSelectedCard != null)
        {
            firstSelectedCard.UnSelected();
            firstSelectedCard = null;
        }

		base.DrawCard();
	}

	/// <summary>
	/// Raises the draw card event event.
	/// </summary>
	/// <param name="cgl">Cgl.</param>
	protected override void OnDrawCardEvent(CardGameFramework.CardGamelogic cgl)
	{
		base.OnDrawCardEvent(cgl);

        // A newly drawn card can complete a clear, so autocomplete is checked again after every
        // draw.
        if (CheckForAutocomplete())
        {
            EnableAutoCompleteUI();
        }
    }

	/// <summary>
	/// Deals the cards.
	/// </summary>
	public override void DealCards()
	{	
		// Dealing is a coroutine because it animates each card in turn.
		StartCoroutine(DealCardsSequence());
    }

    /// <summary>
    /// Assigns the cards on table.
    /// </summary>
    /// <param name="scaleCard">Scale card.</param>
    /// <param name="customDeck">Custom deck.</param>
    protected void AssignCardsOnTable(float scaleCard, CardGameFramework.CardDeck customDeck = null)
	{
        // Every table card starts at the deck holder before the deal animation moves it.
        CardPositionBeforeDeal = cardGameLayout.DeckHolder.transform.position;

        // A custom deck replaces the current one; without one, a new regular deck is generated
        // only when there is no saved game. With saved data, m_carddeck is left as it is.
        if (customDeck != null)
        {
            m_carddeck = customDeck;
        }
        else if (!CardGameFramework.PlayerStateController.HasSavedData)
        {
            m_carddeck = CardGameFramework.CardDeck.GenerateRegularCardDeck();
        }
        
		// doubleCardInt tracks the row index, and blockedCardCounter and blockedCardCounterM the
		// first and last slot of that row, giving rows of 1, 2, 3 up to 7 cards over 28 slots.
		int doubleCardInt = 0;
		int blockedCardCounter = 0;
		int blockedCardCounterM = 0;
		cardIndex = 0;

        for (int i = 0; i < 28; i++)
		{
			int blockedCardIndex;
			// On entering a new row the markers advance. For example, at i = 3 the row becomes 2
			// and spans slots 3 to 5.
			if (i > blockedCardCounterM)
			{
				doubleCardInt++;
				blockedCardCounter = i;
				blockedCardCounterM = blockedCardCounter + doubleCardInt;
			}

            CardGameFramework.Card cardValue;
            Vector3 cardPosition;

            if (CardGameFramework.PlayerStateController.HasSavedData)
            {
                // Saved tables hold only the cards that remain, so the loop stops once the saved
                // list is used up.
                if (cardIndex >= pyramidCardData.cardGameData.CardsOnTable.Count)
                {
                    break;
                }

                CardGameFramework.CardData savedCardtableData = pyramidCardData.cardGameData.CardsOnTable[cardIndex];

                // The saved list is expected in slot order. A slot with no saved card is skipped
                // without advancing cardIndex, so that entry is compared against the next slot.
                if (savedCardtableData.CardSlot != i)
                    continue;

                cardValue = CardGameFramework.Card.GetCardFromJSON(savedCardtableData);
                cardPosition = cardGameLayout.CardSlots[savedCardtableData.CardSlot];
                cardIndex++;
            }
            else
            {
                // A new game takes deck cards 0 to 27 in order, and cardIndex ends as the number
                // taken, which DealCardsSequence later removes from the deck.
                cardValue = m_carddeck.GetCard(i);
                cardPosition = cardGameLayout.CardSlots[i];
                cardIndex++;
            }

            // A missing card is logged and its slot left empty.
            if (cardValue == null)
            {
                Debug.LogError("Error: Card is null.");
                continue;
            }

            var newCard = CreateCard(cardValue, this, CardsOnTable);
			newCard.transform.localScale *= scaleCard;

			CardGameFramework.CardBehaviour cardB = newCard.GetComponent<CardGameFramework.CardBehaviour>();
            // initScale is read after the scale multiplier, so it holds the scaled size.
            cardB.initScale = newCard.transform.localScale;
            cardB.indexOnTableCards = cardIndex - 1;
			cardB.CardSlot = i;
			// blockedCardIndex is the slot directly above-left in the previous row. For i = 4 in
			// row 2, it is 2, so slot 4 covers slots 2 and 1.
			blockedCardIndex = i - doubleCardInt;
			if (i > 0)
			{
				// The first card of a row covers only one card, for example slot 3 covering slot
				// 1.
				if (i == blockedCardCounter)
				{
                    if (!CardGameFramework.PlayerStateController.HasSavedData)
                    {
                        // In a fresh deal every earlier slot is filled, so list positions equal
                        // slot numbers.
                        cardB.AddBlockedCard(CardsOnTable[blockedCardIndex]);
                    }
                    else
                    {
                        // In a saved game removed cards leave gaps, so the covered card is looked
                        // up by slot instead of by list position.
                        cardB.AddBlockedCard(CardsOnTable.Find(cardWithSlot => cardWithSlot.CardSlot == blockedCardIndex));
                    }
				}
				else if (i == blockedCardCounterM)
				{
                    if (!CardGameFramework.PlayerStateController.HasSavedData)
                    {
                        cardB.AddBlockedCard(CardsOnTable[blockedCardIndex - 1]);
                    }
                    else
                    {
                        cardB.AddBlockedCard(CardsOnTable.Find(cardWithSlot => cardWithSlot.CardSlot == blockedCardIndex - 1));
                    }
				}
				else
				{
                    if (!CardGameFramework.PlayerStateController.HasSavedData)
                    {
                        cardB.AddBlockedCard(CardsOnTable[blockedCardIndex]);
                        cardB.AddBlockedCard(CardsOnTable[blockedCardIndex - 1]);
                    }
                    else
                    {
                        cardB.AddBlockedCard(CardsOnTable.Find(cardWithSlot => cardWithSlot.CardSlot == blockedCardIndex));
                        cardB.AddBlockedCard(CardsOnTable.Find(cardWithSlot => cardWithSlot.CardSlot == blockedCardIndex - 1));
                    }
                }
			}

			// The card is added only after its links are set, so every lookup above sees only
			// earlier slots.
			CardsOnTable.Add(cardB);
			// Cards are parked at the deck with the animator off until the deal animation moves
			// them.
			newCard.transform.position = CardPositionBeforeDeal;
			newCard.GetComponent<Animator>().enabled = false;
			newCard.transform.SetParent(cardGameLayout.CardHolder);
		}
	}

    /// <summary>
    /// Deals the cards to pyramid sequence.
    /// </summary>
    /// <returns>The cards to pyramid sequence.</returns>
    /// <param name="scaleCard">Scale card.</param>
    /// <param name="customDeck">Custom deck.</param>
    protected IEnumerator DealCardsToPyramidSequence(float scaleCard, CardGameFramework.CardDeck customDeck = null)
    {
        // Deals the table cards one after another, waiting a random delay before each.
        CardPositionBeforeDeal = cardGameLayout.DeckHolder.transform.position;

        foreach (CardGameFramework.CardBehaviour card in CardsOnTable)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(cardGameLayout.RandomDealingDelay.x, cardGameLayout.RandomDealingDelay.y));

            Vector3 moveToPosition = cardGameLayout.CardSlots[card.CardSlot];

            // Each card starts just off the deck holder along its forward and right axes, and
            // flips 180 degrees about its up axis to a point near the deck, with a random tilt
            // added about its forward axis.
            CardPositionAfterDrawn = cardGameLayout.DeckHolder.transform.position - cardGameLayout.DeckHolder.transform.forward*0.1f - cardGameLayout.DeckHolder.transform.right*0.1f;
            card.transform.position = CardPositionAfterDrawn;
            offset = new Vector3(-cardGameLayout.DeckHolder.transform.right.x, -cardGameLayout.DeckHolder.transform.up.y,-cardGameLayout.DeckHolder.transform.forward.z)*0.1f;

            // CardPositionAfterDrawn and posWhenCompleteFlip are stored in fields;
            // DealSavedCardsToPile reuses them, so it must run after this loop.
            posWhenCompleteFlip = cardGameLayout.DeckHolder.transform.position + offset;
            Quaternion finalRotation = Quaternion.AngleAxis(-180, card.transform.up) * card.transform.rotation;
            finalRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(cardGameLayout.RandomDealingAngle.x, cardGameLayout.RandomDealingAngle.y), card.transform.forward)*finalRotation;
            
            yield return StartCoroutine(card.FlipCardCoroutine(posWhenCompleteFlip, finalRotation, cardGameLayout.RandomDealingDuration.x, cardGameLayout.CardAnimationCurve));

            moveToPosition = cardGameLayout.CardSlots[card.CardSlot];
            // The slide to the slot and the rotation are not awaited, so the next card's delay
            // begins while this one is still travelling.
            StartCoroutine(card.MoveCardCoroutine(moveToPosition, UnityEngine.Random.Range(cardGameLayout.RandomDealingDuration.x, cardGameLayout.RandomDealingDuration.y), cardGameLayout.CardAnimationCurve, false, null, 0.4f));

            StartCoroutine(card.RotateCardCoroutine(Quaternion.Euler(0f, 180f, 0f), 0.8f, cardGameLayout.CardAnimationCurve));
		}
    }

	/// <summary>
	/// Deals the cards sequence.
	/// </summary>
	/// <returns>The cards sequence.</returns>
	private IEnumerator DealCardsSequence()
    {
        // LandscapeLeft uses the layout's landscape card scale; every other orientation uses scale
        // 1.
        if (OrientationController.CurrentScreenOrientation == ScreenOrientation.LandscapeLeft)
        {
            AssignCardsOnTable(cardGameLayout.Landscape_CardScaleMultiply);
        }
        else
        {
            AssignCardsOnTable(1);
        }

        if (!CardGameFramework.PlayerStateController.HasSavedData)
        {
            //Removing cards that are on card table from the deck
            m_carddeck.RemoveCards(0, cardIndex);
            CreateDeck();
        }
        else
        {
            // A saved game rebuilds the pile, the drawn cards and the deck, and loads undo
            // history, before any animation runs.
            if (OrientationController.CurrentScreenOrientation == ScreenOrientation.LandscapeLeft)
            {
                AssignSaveCardsToPile(cardGameLayout.Landscape_CardScaleMultiply);
            }
            else
            {
                AssignSaveCardsToPile(1);
            }

            AssignDrawnCards(pyramidCardData.cardGameData.DrawnCards, pyramidCardData.cardGameData.CardsOnDeck);

            if (UndoController.Instance != null)
		    {
                UndoController.Instance.LoadMoveData(pyramidCardData.cardGameData.MoveData, this);
            }
        }

        // Input is blocked for the whole deal.
        isCardMoving = true;

        yield return StartCoroutine(DealCardsToPyramidSequence(1));

        // Saved pile and drawn cards animate only after the table deal has set the shared flip
        // positions.
        if (CardGameFramework.PlayerStateController.HasSavedData)
        {
            yield return StartCoroutine(DealSavedCardsToPile(1));

            yield return StartCoroutine(LoadCardData(pyramidCardData.cardGameData.DrawnCards, pyramidCardData.cardGameData.CardsOnDeck));
        }

        // Cards that still have blockers are dimmed once the deal is done.
        foreach (CardGameFramework.CardBehaviour card in CardsOnTable)
        {
            if (card.numberOfBlockerCards > 0)
            {
                card.SetCardInActive(true);
            }
        }

        isCardMoving = false;
        OnFinishDealCardsEvent(this);
    }

    /// <summary>
    /// Assigns the save cards to pile.
    /// </summary>
    /// <param name="cardScale">Card scale.</param>
    protected void AssignSaveCardsToPile(float cardScale)
    {
        // Rebuilds saved pile cards face up under the pile transform, at unit scale and not
        // interactable.
        for (int i = 0; i < pyramidCardData.CardsOnPile.Count; ++i)
        {
            CardGameFramework.CardData savedCardPileData = pyramidCardData.CardsOnPile[i];
            CardGameFramework.Card savedCard = CardGameFramework.Card.GetCardFromJSON(savedCardPileData);

            var newCard = CreateCard(savedCard, this, CardsOnPile);

            newCard.transform.position = CardPositionBeforeDeal;
            newCard.transform.SetParent(cardGameLayout.GetTopPileTransform(0));
            newCard.transform.localScale = Vector3.one;

            CardGameFramework.CardBehaviour comp = newCard.GetComponent<CardGameFramework.CardBehaviour>();
            comp.initScale = newCard.transform.localScale;
            comp.Interactable = false;

            // Each card's depth follows the pile count at this moment, and that count grows as
            // cards are added, so later cards sit further along z.
            comp.positionOnPile = GetCardPilePosition();
            CardsOnPile.Add(comp);
        }
    }

    /// <summary>
    /// Deals the saved cards to pile.
    /// </summary>
    /// <returns>The saved cards to pile.</returns>
    /// <param name="cardScale">Card scale.</param>
    protected IEnumerator DealSavedCardsToPile(float cardScale)
    {
        // Each saved pile card flips from the deal's start point in turn, then slides to its
        // stored pile position without waiting. If no table card was dealt, the shared positions
        // keep their earlier or default values.
        foreach (CardGameFramework.CardBehaviour card in CardsOnPile)
        {
            card.transform.position = CardPositionAfterDrawn;

            yield return StartCoroutine(card.FlipCardCoroutine(posWhenCompleteFlip, Quaternion.Euler(0f, 180f, 0f), cardGameLayout.RandomDealingDuration.x, cardGameLayout.CardAnimationCurve));

            StartCoroutine(card.MoveCardCoroutine(card.positionOnPile, cardGameLayout.RandomDealingDuration.x, cardGameLayout.CardAnimationCurve, true));
        }
    }

	/// <summary>
	/// Creates the deck.
	/// </summary>
	protected void CreateDeck()
	{
		// Creates one object per remaining deck card at the deck holder. The animator and collider
		// are disabled, so deck cards cannot be clicked or dragged.
		var cardDeckSize = m_carddeck.Count;
		for (int i = 0; i < cardDeckSize; i++)
		{
			var newCard = CreateCard(m_carddeck.GetCard(i), this, CardsOnDeck);
			CardsOnDeck.Add(newCard.GetComponent<CardGameFramework.CardBehaviour>());
			newCard.transform.position = cardGameLayout.DeckHolder.position;
			newCard.GetComponent<Animator>().enabled = false;
			newCard.GetComponent<Collider>().enabled = false;
			newCard.transform.SetParent(cardGameLayout.DeckHolder);
			newCard.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Gets the card pile position.
	/// </summary>
	/// <returns>The card pile position.</returns>
    public Vector3 GetCardPilePosition(int offsetIndex = 0)
    {
        // Each pile card and each unit of offsetIndex moves the point 0.002 back in z. With 3
        // cards and offsetIndex 1, z is 0.008 below the pile transform.
        return cardGameLayout.GetTopPileTransform(0).position - new Vector3(0, 0, (CardsOnPile.Count + offsetIndex) * 0.002f);
    }

    /// <summary>
    /// Undoes the valid move.
    /// </summary>
    /// <returns>The valid move.</returns>
    /// <param name="card">Card.</param>
    /// <param name="info">Info.</param>
    override public void UndoValidMove(CardGameFramework.CardBehaviour card, List<ValidMoveInfo> info)
	{
        // A pending selection is dropped before the undo moves cards.
        if (firstSelectedCard != null)
        {
            firstSelectedCard.UnSelected();
            firstSelectedCard = null;
        }

        StartCoroutine(UndoCoroutine(card, info));
	}


    /// <summary>
    /// Undos the coroutine.
    /// </summary>
    /// <returns>The coroutine.</returns>
    /// <param name="card">Card.</param>
    /// <param name="info">Info.</param>
    IEnumerator UndoCoroutine(CardGameFramework.CardBehaviour card, List<ValidMoveInfo> info)
    {
        // Reverses one card's move by walking its ValidMoveInfo entries from last to first. Each
        // entry's target is the slot position plus the stored offset.
        isCardMoving = true;
        card.myCardList.Remove(card);

        for (int i = info.Count - 1; i >= 0; i--)
        {
            // For the earliest entry, slot -1 means the card came from the drawn stack. It returns
            // there, and the previous top drawn card stops being interactable.
            if (i == 0)
            {
                if (info[i].cardSlot == -1)
                {
                    card.transform.SetParent(cardGameLayout.DrawnCardHolder);
                    card.CardSlot = -1;

                    if(DrawnCards.Count > 0)
                    {
                        DrawnCards.Last().Interactable = false;
                    }

                    DrawnCards.Add(card);
                    card.myCardList = DrawnCards;
                }
                
            }

            // For a removed 13 with entries [slot 5, zero] and [slot 5, lift offset], the card
            // moves to the lifted spot first and then onto slot 5.
            Vector3 moveToPos = GetSlotPosition(info[i].cardSlot) + info[i].OffsetFromCardSlot;

            yield return StartCoroutine(card.MoveCardCoroutine(moveToPos, 0.2f, null, false));

            if (i == 0)
            {
                // A card that came from a table slot rejoins CardsOnTable, which is sorted by slot
                // again so list order matches slot order.
                if (info[i].cardSlot > -1)
                {
                    card.transform.SetParent(cardGameLayout.CardHolder);
                    card.CardSlot = info[i].cardSlot;
                    card.myCardList = CardsOnTable;
                    CardsOnTable.Add(card);

                    //sorting
                    CardsOnTable.Sort( (card1, card2) =>
                    {
                        // Ascending order by CardSlot.
                        if(card1.CardSlot > card2.CardSlot)
                        {
                            return 1;
                        }
                        else if(card1.CardSlot == card2.CardSlot)
                        {
                            return 0;
                        }
                        else
                        {
                            return -1;
                        }
                    });

                    // Each card this card covers is blocked again, since the card is back on top
                    // of them.
                    foreach (CardGameFramework.CardBehaviour block in card.BlockedCards)
                    {
                        block.Block();
                    }
                }
            }
        }
		
		// The history is cleared so the card's next move records a fresh path.
		card.validMoveInfo.Clear();
        card.Interactable = true;
		isCardMoving = false;
	}




    /// <summary>
    /// Assigns the drawn cards.
    /// </summary>
    /// <param name="drawnCards">Drawn cards.</param>
    /// <param name="cardsOnDeck">Cards on deck.</param>
    protected void AssignDrawnCards(List<CardGameFramework.CardData> drawnCards, List<CardGameFramework.CardData> cardsOnDeck)
    {
        // A null or empty drawn list is skipped. Drawn cards are built at the deck holder, and
        // LoadCardData later animates them into the drawn stack.
        if (drawnCards != null && (drawnCards.Count > 0))
        {
            foreach (CardGameFramework.CardData savedCardPileData in drawnCards)
            {
                CardGameFramework.Card savedCard = CardGameFramework.Card.GetCardFromJSON(savedCardPileData);

                GameObject newCard = CreateCard(savedCard, this, DrawnCards);

                CardGameFramework.CardBehaviour comp = newCard.GetComponent<CardGameFramework.CardBehaviour>();
                DrawnCards.Add(comp);
                comp.myCardList = DrawnCards;

                newCard.GetComponent<Animator>().enabled = false;
                newCard.GetComponent<Collider>().enabled = false;
                newCard.transform.position = cardGameLayout.DeckHolder.position;
                newCard.transform.SetParent(cardGameLayout.DeckHolder);
                newCard.transform.localScale = Vector3.one;
            }
        }

        // Saved deck cards are rebuilt in order at the deck holder, with collider and animator
        // off.
        foreach (CardGameFramework.CardData savedCardPileData in cardsOnDeck)
        {
            CardGameFramework.Card savedCard = CardGameFramework.Card.GetCardFromJSON(savedCardPileData);

            GameObject newCard = CreateCard(savedCard, this, CardsOnDeck);

            CardGameFramework.CardBehaviour comp = newCard.GetComponent<CardGameFramework.CardBehaviour>();
            CardsOnDeck.Add(comp);
            comp.myCardList = CardsOnDeck;

            newCard.GetComponent<Animator>().enabled = false;
            newCard.GetComponent<Collider>().enabled = false;

            newCard.transform.SetParent(cardGameLayout.DeckHolder);
            newCard.transform.localScale = Vector3.one;
            newCard.transform.position = cardGameLayout.DeckHolder.position;
        }

        // With no cards left on the deck, the empty-deck display is shown.
        if (CardsOnDeck.Count == 0)
        {
            ShowEmptyDeck(true);
        }
    }

    private IEnumerator LoadCardData(List<CardGameFramework.CardData> drawnCards, List<CardGameFramework.CardData> cardsOnDeck)
    {
        // Runs only when saved drawn cards exist; after they animate into place, only the top one
        // is made interactable.
        if (drawnCards != null && (drawnCards.Count > 0))
        {
            yield return StartCoroutine(DrawnCardsFromSaveDataAnimation());
            if(DrawnCards != null && DrawnCards.Count > 0)
            {
                DrawnCards.Last().Interactable = true;
            }
        }
    }


    IEnumerator DrawnCardsFromSaveDataAnimation()
    {
        // Drawn cards animate one at a time, each given its index in the stack.
        int count = DrawnCards.Count;

        for (int i = 0; i < count; i++)
        {
            yield return StartCoroutine(DrawnCards[i].DrawnCardAnimation(cardGameLayout.DrawnCardHolder, i, 1.0f));
        }
    }

	/// <summary>
	/// Gets the dim cards.
	/// </summary>
	/// <returns>The dim cards.</returns>
	/// <param name="cardToMove">Card to move.</param>
    private List<CardGameFramework.CardBehaviour> GetDimCards(CardGameFramework.CardBehaviour[] cardToMove = null)
    {
        // Collects the playable cards, including the top drawn card, that are not part of the
        // current hint. The hint routines dim these while the preview plays.
        List<CardGameFramework.CardBehaviour> dimCards = new List<CardGameFramework.CardBehaviour>();

        bool foundLastCard = false;

        // As in GetValidCollideCard, the top drawn card is appended only for this scan and removed
        // again afterwards.
        if (DrawnCards != null && DrawnCards.Count > 0)
        {
            foundLastCard = true;
            CardsOnTable.Add(DrawnCards.Last());
        }

        int cardsOnTableCount = CardsOnTable.Count;

        for (int i = 0; i < cardsOnTableCount; i++)
        {
            // Blocked cards are excluded.
            if (CardsOnTable[i].numberOfBlockerCards > 0)
            {
                continue;
            }
            //In case the cards are moving should not be dim
            if (cardToMove != null && cardToMove.Contains(CardsOnTable[i]))
            {
                continue;
            }

            dimCards.Add(CardsOnTable[i]);
        }


        if (foundLastCard)
        {
            CardsOnTable.Remove(CardsOnTable.Last());
        }

        return dimCards;
    }

    /// <summary>
    /// Enables the hint arrow.
    /// </summary>
    /// <param name="holders">Holders.</param>
    void EnableHintArrow(Transform[] holders)
	{
		// Arrow i is bound to holder i with slot -2, so TutorialArrows needs at least as many
		// entries as holders.
		for (int i = 0; i < holders.Length; i++)
		{
			TutorialArrows[i].GetComponent<HintArrowBehaviour>().Init(this, -2, holders[i]);
			TutorialArrows[i].SetActive(true);
		}

        // Starts a watcher that hides the arrows on the next touch or click.
        StopCoroutine("CheckInputToDisableHintArrows");
		StartCoroutine(CheckInputToDisableHintArrows());
	}

	/// <summary>
	/// Enables the hint arrow.
	/// </summary>
	/// <param name="slot">Slot.</param>
	void EnableHintArrow(int[] slot)
	{
		// Arrow i is bound to table slot slot[i] with no holder transform.
		for (int i = 0; i < slot.Length; i++)
		{
			TutorialArrows[i].GetComponent<HintArrowBehaviour>().Init(this, slot[i], null);
			TutorialArrows[i].SetActive(true);
		}

        StopCoroutine("CheckInputToDisableHintArrows");
		StartCoroutine(CheckInputToDisableHintArrows());
	}

    /// <summary>
    /// Checks the input to disable hint arrows.
    /// </summary>
    /// <returns>The input to disable hint arrows.</returns>
	IEnumerator CheckInputToDisableHintArrows()
	{
		// Polls once per frame, at the end of the frame, until a touch or a held left mouse
		// button, then hides all arrows and stops.
		bool checking = true;

		while(checking)
		{
			if(Input.touchCount > 0 || Input.GetMouseButton(0))
			{
				DisableHintArrow();
				checking = false;
			}

			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Disables the hint arrow.
	/// </summary>
	void DisableHintArrow()
	{
		for (int i = 0; i < TutorialArrows.Length; i++)
		{
			TutorialArrows[i].SetActive(false);
		}
	}


    /// <summary>
    /// Shows the hints.
    /// </summary>
    /// <returns>The hints.</returns>
    /// <param name="cardToMove">Card to move.</param>
    /// <param name="matchedCard">Matched card.</param>
	override public IEnumerator ShowHints(CardGameFramework.CardBehaviour cardToMove, CardGameFramework.CardBehaviour matchedCard)
	{
		// Previews a pair: the card moves halfway toward its partner, waits, and returns to its
		// slot. Other playable cards are dimmed during the preview, and arrows mark both slots
		// afterwards.
		isCardMoving = true;
		Vector3 originalPos = GetSlotPosition(cardToMove.CardSlot);
		// An m_offset of 0.5 places the preview half a card spacing from the partner instead of
		// the full spacing a real move uses.
		Vector3 moveToPos = GetPositionNextToMatchedCard(cardToMove, matchedCard, 0.5f);
        //offset the position so that we can see the card while it is moving up
        moveToPos.y -= 0.1f;

        CardGameFramework.CardBehaviour[] cards = new CardGameFramework.CardBehaviour[]{cardToMove, matchedCard};

        List<CardGameFramework.CardBehaviour> dimCards = GetDimCards(cards);

        for (int i = 0; i < dimCards.Count; i++)
        {
            dimCards[i].SetCardInActive(false);
        }
        

        yield return StartCoroutine(cardToMove.MoveCardCoroutine(moveToPos));

		yield return new WaitForSeconds(cardGameLayout.ShowHintDuration);

		yield return StartCoroutine(cardToMove.MoveCardCoroutine(originalPos, 0.2f, null, false));

        for (int i = 0; i < dimCards.Count; i++)
		{
			dimCards[i].SetCardActive(false);
		}

		EnableHintArrow(new int[]{cards[0].CardSlot, cards[1].CardSlot});
		isCardMoving =  false;
    }

    /// <summary>
    /// Shows the one card hint.
    /// </summary>
    /// <returns>The one card hint.</returns>
    /// <param name="card">Card.</param>
	override public IEnumerator ShowOneCardHint(CardGameFramework.CardBehaviour card)
    {
        // Previews a single 13 by moving it to where the next pile card would sit (offsetIndex 1),
        // then back to its slot.
        isCardMoving = true;
        Vector3 originalPos = GetSlotPosition(card.CardSlot);

        card.positionOnPile = GetCardPilePosition(1);

        CardGameFramework.CardBehaviour[] cards = new CardGameFramework.CardBehaviour[] { card };

        List<CardGameFramework.CardBehaviour> dimCards = GetDimCards(cards);

        for (int i = 0; i < dimCards.Count; i++)
        {
            dimCards[i].SetCardInActive(false);
        }


        yield return StartCoroutine(card.MoveCardCoroutine(card.positionOnPile));

        yield return new WaitForSeconds(cardGameLayout.ShowHintDuration);

        yield return StartCoroutine(card.MoveCardCoroutine(originalPos, 0.2f, null, false));

        for (int i = 0; i < dimCards.Count; i++)
        {
            dimCards[i].SetCardActive(false);
        }

        EnableHintArrow(new int[] { cards[0].CardSlot });
        isCardMoving = false;
    }

    /// <summary>
    /// Shows the refresh deck hint.
    /// </summary>
    /// <returns>The refresh deck hint.</returns>
    override public IEnumerator ShowRefreshDeckHint()
    {

        // Strategy mode has no deck-refresh hint, so this exits without any animation.
        if (GameModeManager.currentGameMode == GameModeManager.GameMode.Strategy)
        {
            yield break;
        }

        List<CardGameFramework.CardBehaviour> dimCard = GetDimCards();

        for (int i =0; i < dimCard.Count; i++)
        {
            dimCard[i].SetCardInActive(false);
        }

        // Input is blocked while the refresh preview plays and is reversed.
        isCardMoving = true;

        yield return StartCoroutine(MoveCardsToDeckAnimation());

		yield return new WaitForSeconds(cardGameLayout.ShowHintDuration);

		yield return StartCoroutine(ReverseMoveCardsToDeckAnimation());

        for (int i = 0; i < dimCard.Count; i++)
        {
            dimCard[i].SetCardActive(false);
        }

		EnableHintArrow(new Transform[]{cardGameLayout.DeckHolder});
		isCardMoving =  false;
    }

    /// <summary>
    /// Shows the draw card hint.
    /// </summary>
    /// <returns>The draw card hint.</returns>
    override public IEnumerator ShowDrawCardHint()
    {

        // Strategy mode has no draw hint, so this exits at once.
        if (GameModeManager.currentGameMode == GameModeManager.GameMode.Strategy)
        {
            yield break;
        }

        List<CardGameFramework.CardBehaviour> dimCard = GetDimCards();

        for (int i = 0; i < dimCard.Count; i++)
        {
            dimCard[i].SetCardInActive(false);
        }

        isCardMoving = true;

        // First() throws on an empty deck; ShowHintSequence calls this only when CardsOnDeck has
        // cards.
        CardGameFramework.CardBehaviour card = CardsOnDeck.First();

        // The top deck card previews its draw into the next drawn-stack position, then returns to
        // the deck.
        yield return StartCoroutine(card.DrawnCardAnimation(cardGameLayout.DrawnCardHolder, DrawnCards.Count+1));

		yield return new WaitForSeconds(cardGameLayout.ShowHintDuration);

		yield return StartCoroutine(card.ReverseDrawnCardAnimation(cardGameLayout.DeckHolder, 0));

        for (int i = 0; i < dimCard.Count; i++)
        {
            dimCard[i].SetCardActive(false);
        }

        EnableHintArrow(new Transform[]{cardGameLayout.DeckHolder});
		isCardMoving =  false;
    }



    /// <summary>
    /// Shows the hint sequence.
    /// </summary>
    /// <returns>The hint sequence.</returns>
	override public IEnumerator ShowHintSequence()
    {
        List<CardGameFramework.CardBehaviour> hints = new List<CardGameFramework.CardBehaviour>();

		// Only table cards are searched here; the top drawn card is not included.
		bool foundMatched = CheckCardCanMove(CardsOnTable, ref hints);
		if (foundMatched)
		{
			// A pair can exist while hints stays empty: foundMatched is set for any pair, but a
			// pair is kept only if its blocker total is at most 6. The hint then falls back to the
			// deck.
			if (hints.Count == 0)
			{
				if (CardsOnDeck.Count > 0)
				{
					yield return StartCoroutine(ShowDrawCardHint());
				}
				else if (refreshDeck >= 3)
				{
					if (HintController.outOfMovePanel != null)
					{
						Debug.Log("===Out of move");
						HintController.outOfMovePanel.EnableOutOfMoveUI();
                        ++HintCount;
					}
					else
					{
						Debug.LogError("===null error ");
					}
				}
				else
				{
					yield return StartCoroutine(ShowRefreshDeckHint());
				}
			}
			else if (hints.Count == 1)
			{
				// One hint means a card worth 13, so it gets the single-card preview.
				yield return StartCoroutine(ShowOneCardHint(hints[0]));
			}
			else
			{
				yield return StartCoroutine(ShowHints(hints[0], hints[1]));
			}
		}
		else
        {
            // With no table move, Classic falls back to draw, refresh or out-of-moves in that
            // order; Strategy goes straight to the out-of-moves panel.
            if (GameModeManager.currentGameMode == GameModeManager.GameMode.Classic)
            {
                if (CardsOnDeck.Count > 0)
                {
                    yield return StartCoroutine(ShowDrawCardHint());
                }
                else if (refreshDeck >= 3)
                {
                    if (HintController.outOfMovePanel != null)
				    {
                        Debug.Log ("===Out of move");
                        HintController.outOfMovePanel.EnableOutOfMoveUI();
                        ++HintCount;
				    }
				    else
				    {
                        Debug.LogError("===null error ");
				    }
                }
                else
                {
                    yield return StartCoroutine(ShowRefreshDeckHint());
                }
            }
            else if (GameModeManager.currentGameMode == GameModeManager.GameMode.Strategy)
            {
                HintController.outOfMovePanel.EnableOutOfMoveUI();
                ++HintCount;
            }
        }
    }

    /// <summary>
    /// Checks the card can move.
    /// </summary>
    /// <returns><c>true</c>, if card can move was checked, <c>false</c> otherwise.</returns>
    /// <param name="ListToCheck">List to check.</param>
    /// <param name="hints">Hints.</param>
	override public bool CheckCardCanMove(List<CardGameFramework.CardBehaviour> ListToCheck, ref List<CardGameFramework.CardBehaviour> hints)
	{
        // Uses the same search as FindMoves, but reads live numberOfBlockerCards and keeps only
        // the pair that frees the fewest blockers.
        int listSize = ListToCheck.Count;
        bool foundMatched = false;

        List<CardGameFramework.CardBehaviour> unblockedCards = new List<CardGameFramework.CardBehaviour>();

        //find the unblocked cards
        for (int i = listSize - 1; i >= 0; i--)
            if (ListToCheck[i].numberOfBlockerCards == 0)
            {
                if (ListToCheck[i].GetCard().GetCardIntValue() == 13)
                {
                    foundMatched = true;
                    hints.Add(ListToCheck[i]);
                    return foundMatched;
                }
                unblockedCards.Add(ListToCheck[i]);
            }
        //find if we have two cards that together add to 13 among the unblocked cards.
        int minBlockers = 6;
        listSize = unblockedCards.Count;
        for (int j = listSize - 1; j >= 1; j--)
        {
            int firstCardValue = unblockedCards[j].GetCard().GetCardIntValue();
            for (int i = j - 1; i >= 0; i--)
            {
                int secondCardValue = unblockedCards[i].GetCard().GetCardIntValue();
                {
                    if (firstCardValue + secondCardValue == 13)
                    {
                        foundMatched = true;
                        int totalBlockers = GetTotalBlockers(unblockedCards[j], unblockedCards[i]);
                        if (minBlockers >= totalBlockers)
                        {
                            minBlockers = totalBlockers;
                            // hints is cleared before each replacement, so it holds at most one
                            // pair.
                            if (hints.Count > 0)
                            {
                                hints.Clear();
                            }
                            hints.Add(unblockedCards[j]);
                            hints.Add(unblockedCards[i]);
                        }

                        
                    }
                }
            }
        }
        return foundMatched;

    }

    /// <summary>
    /// Gets the total blockers.
    /// </summary>
    /// <returns>The total blockers.</returns>
    /// <param name="card1">Card1.</param>
    /// <param name="card2">Card2.</param>
	private static int GetTotalBlockers(CardGameFramework.CardBehaviour card1, CardGameFramework.CardBehaviour card2)
	{
		// Sums the blocker counts of the cards each card covers, minus one per card that has a
		// BlockedCards list. A card covering cards with 2 and 1 blockers contributes 3 - 1 = 2.
		int totalBlockers = 0;
		if (card1.BlockedCards != null)
		{
			foreach (CardGameFramework.CardBehaviour c in card1.BlockedCards)
				totalBlockers += c.numberOfBlockerCards;
			totalBlockers--;
		}
		if (card2.BlockedCards != null)
		{
			foreach (CardGameFramework.CardBehaviour c in card2.BlockedCards)
				totalBlockers += c.numberOfBlockerCards;
			totalBlockers--;
		}
		return totalBlockers;
	}

    /// <summary>
    /// Raises the begin drag card event.
    /// </summary>
    /// <param name="card">Card.</param>
	override public void OnBeginDragCard(CardGameFramework.CardBehaviour card)
	{
        // Starting a drag drops both tap selections so the drag cannot combine with a
        // half-finished tap pair.
        if (firstSelectedCard != null)
        {
            firstSelectedCard.UnSelected();
            firstSelectedCard = null;
        }

        if (secondSelectedCard != null)
        {
            secondSelectedCard.UnSelected();
            secondSelectedCard = null;
        }
    }
}
