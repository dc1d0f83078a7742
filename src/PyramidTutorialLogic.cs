/*
 * Runs the guided pyramid tutorial on top of PyramidLogic. It deals a fixed deck and then walks
 * TutorialSteps in order. Each step sets the tutorial UI state, turns the draw trigger and hint
 * buttons on or off, and points arrows at the cards to play. Card-move and draw events advance the
 * step, valid moves hide the overlay and arrows, and the END_TUTORIAL state marks the tutorial
 * done, after which the step handlers stop. TutorialUIManager must have registered itself before
 * the first step is shown.
 */
using System.Collections;
using System.Collections.Generic;
using CardGameFramework;
using UnityEngine;

/// <summary>
/// One tutorial step: the tutorial UI state to show, and the card slots that get arrows (null means
/// no arrows).
/// </summary>
public class TutorialData
{
    public UIState tutorialUIState;
    public List<int> cardSlots;

    public TutorialData(UIState state, List<int> slots)
    {
        tutorialUIState = state;
        cardSlots = slots;
    }


}

public class PyramidTutorialLogic : PyramidLogic
{
	private const string tutorialCompleteKey = "TutorialComplete";
	public DrawCardTrigger triggerDrawCardScript;
    /// <summary>
    /// Set from outside. Every use checks for null, so if it is never set the tutorial runs without
    /// touching the hint buttons.
    /// </summary>
    public static HintController hintController;
    /// <summary>
    /// Set by TutorialUIManager.Init through RegisterTutorialUIManager. ShowTutorial and the event
    /// handlers use it without a null check.
    /// </summary>
    private static TutorialUIManager m_tutorialUIMananger;
    /// <summary>
    /// Starts at -1, and ShowTutorial increments it before indexing, so the first call shows step
    /// 0.
    /// </summary>
    private int currentTutorialStep;
    /// <summary>
    /// Slot -1 points an arrow at the deck holder, and slot 28 points one at the drawn-card holder.
    /// Any other value points an arrow at the table card whose CardSlot matches.
    /// </summary>
    private List<TutorialData> TutorialSteps = new List<TutorialData>
    {
        new TutorialData(UIState.TUTORIAL_MATCH_CARDS, new List<int> { 22, 24 }),
        new TutorialData(UIState.TUTORIAL_SELECT_KING, new List<int> { 23 }),
        new TutorialData(UIState.TUTORIAL_IDLE, null),
        new TutorialData(UIState.TUTORIAL_DRAW_CARD, new List<int> { -1 }),
        new TutorialData(UIState.TUTORIAL_MATCH_CARDS, new List<int> { 25, 28 }),
        new TutorialData(UIState.TUTORIAL_FINISH_GAME, null)
    };
    /// <summary>
    /// -1 means PlayerPrefs has not been read yet; 0 and 1 are the cached answer.
    /// </summary>
    private static int m_tutorialFinish = -1;

    public static bool TutorialFinish
    {
        get
        {
            if (m_tutorialFinish == -1)
            {
                m_tutorialFinish = PlayerPrefs.GetInt(tutorialCompleteKey, 0);
            }
            return m_tutorialFinish == 1;
        }

        // Only true is written to PlayerPrefs. False changes just the cached value, so this setter
        // never clears a stored completion.
        set
        {
            if (value)
            {
                m_tutorialFinish = 1;
                PlayerPrefs.SetInt(tutorialCompleteKey, 1);
            }
            else
            {
                m_tutorialFinish = 0;
            }

        }
    }

    public static void RegisterTutorialUIManager(TutorialUIManager m)
    {
        m_tutorialUIMananger = m;
    }

    protected override void OnEnable()
	{
		// Resets the cached flag for this session, so the step handlers run even if the tutorial
		// was finished before. The saved key is left unchanged.
		TutorialFinish = false;
        currentTutorialStep = -1;
        // The draw trigger stays off until a step or END_TUTORIAL turns it on.
        triggerDrawCardScript.GetComponent<Collider>().enabled = false;
		base.OnEnable();
		UIManager.OnChangeUIStateEvent += UIManager_OnChangeUIStateEvent;
        foreach (var hint in TutorialArrows)
        {
            hint.SetActive(false);
        }
	}

    protected override void OnDisable()
    {
        base.OnDisable();
        UIManager.OnChangeUIStateEvent -= UIManager_OnChangeUIStateEvent;
    }

    /// <summary>
    /// Runs on every manager's state change, including the tutorial manager's, because the event is
    /// static.
    /// </summary>
    private void UIManager_OnChangeUIStateEvent(UIState newState)
    {
        if (newState == UIState.END_TUTORIAL)
        {
            // Ends the tutorial: the step handlers stop, drawing is enabled, and every card with
            // no blocker becomes playable.
            TutorialFinish = true;
            triggerDrawCardScript.GetComponent<Collider>().enabled = true;
            foreach (var t in CardsOnTable)
            {
                if (t.numberOfBlockerCards == 0)
                {
                    t.SetCardActive(true);
                }
            }
        }
        else if (newState == UIState.TUTORIAL_IDLE)
        {
            // ShowTutorial has just made every card inactive before switching to TUTORIAL_IDLE.
            // This handler then frees all unblocked cards so the player can move freely.
            foreach (var t in CardsOnTable)
            {
                if (t.numberOfBlockerCards == 0)
                {
                    t.SetCardActive(true);
                }
            }
        }
    }

    protected override bool LimitRefreshDeck()
    {
        return false;
    }

    public override void DealCards()
	{
		// Deals the tutorial deck instead of running the base deal.
		StartCoroutine(DealTutorialCardsSequence());
	}

	/// <summary>
	/// Builds the same thirty-card deck, in this order, on every call, taking the cards from a
	/// freshly generated regular deck.
	/// </summary>
	CardDeck GenerateTutorialDeck()
	{
		CardDeck temp = CardDeck.GenerateRegularCardDeck();
		CardDeck tutorialCardDeck = new CardDeck();
        tutorialCardDeck.AddCard(temp.GetCard(CardType.Club, 13));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Diamond, 11));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Club, 2));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Spades, 9));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Heart, 13));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Spades, 4));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Diamond, 7));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Spades, 13));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Heart, 6));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Heart, 10));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Spades, 5));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Club, 3));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Club, 8));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Spades, 12));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Heart, 1));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Spades, 6));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Diamond, 12));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Diamond, 10));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Club, 5));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Spades, 3));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Diamond, 1));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Diamond, 4));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Heart, 3));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Diamond, 13));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Club, 10));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Club, 12));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Heart, 8));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Diamond, 9));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Spades, 1));
		tutorialCardDeck.AddCard(temp.GetCard(CardType.Club, 7));
		return tutorialCardDeck;
	}


	IEnumerator DealTutorialCardsSequence()
	{
		m_carddeck= GenerateTutorialDeck();
		AssignCardsOnTable(cardGameLayout.CardScaleMultiply, m_carddeck);
		// Waits for the pyramid deal to finish before trimming the deck and creating the stock.
		yield return StartCoroutine(DealCardsToPyramidSequence(cardGameLayout.CardScaleMultiply, m_carddeck));
		m_carddeck.RemoveCards(0, cardIndex);
		CreateDeck();
		// All table cards stay inactive until a step enables the ones it points at.
		foreach(CardBehaviour c in CardsOnTable)
		{
			c.SetCardInActive(true);
		}
		OnFinishDealCardsEvent(this);
		StartCoroutine(Start_Match_2_Cards_Tutorial_Sequence());
	}

	IEnumerator Start_Match_2_Cards_Tutorial_Sequence()
	{
		yield return new WaitForSeconds(0.5f);
        ShowTutorial();
	}

    void ShowTutorial()
    {
        currentTutorialStep++;
        // Past the last step, it logs and returns, and the counter stays past the end.
        if(currentTutorialStep >= TutorialSteps.Count)
        {
            Debug.LogError("Invalid index");
            return;
        }
        // Locks every card first. The step's own slots, or the TUTORIAL_IDLE handler, then unlock
        // the cards the player may touch.
        foreach (var card in CardsOnTable)
        {
            card.SetCardInActive(true);
        }
        TutorialData currentTutorial = TutorialSteps[currentTutorialStep];
        // The draw trigger is on only in TUTORIAL_IDLE and TUTORIAL_DRAW_CARD.
        if (currentTutorial.tutorialUIState == UIState.TUTORIAL_MATCH_CARDS ||
            currentTutorial.tutorialUIState == UIState.TUTORIAL_SELECT_KING ||
            currentTutorial.tutorialUIState == UIState.TUTORIAL_FINISH_GAME)
        {
            triggerDrawCardScript.GetComponent<Collider>().enabled = false;
        }
        else
        {
            triggerDrawCardScript.GetComponent<Collider>().enabled = true;
        }
        // Hint buttons are enabled only in TUTORIAL_IDLE and TUTORIAL_FINISH_GAME.
        if (currentTutorial.tutorialUIState == UIState.TUTORIAL_IDLE ||
           currentTutorial.tutorialUIState == UIState.TUTORIAL_FINISH_GAME)
        {
            if (hintController != null)
            {
                hintController.EnableHintButtons(true); 
            }
        }
        else
        {
            if (hintController != null)
            {
                hintController.EnableHintButtons(false);
            }
        }
        m_tutorialUIMananger.ChangeState(currentTutorial.tutorialUIState);
        ShowTutorialCards(currentTutorial.cardSlots);
    }

    void ShowTutorialCards(List<int> cardSlots)
    {
        if (cardSlots == null || cardSlots.Count == 0)
            return;
        // index pairs each slot with the next arrow, so TutorialArrows needs at least as many
        // entries as the longest slot list, which is two here.
        int index = 0;
        foreach (var slot in cardSlots)
        {
            if (slot == 28) //From Draw slot to stock slot
            {
                TutorialArrows[index].GetComponent<HintArrowBehaviour>().Init(this, -2, cardGameLayout.DrawnCardHolder);
                TutorialArrows[index].SetActive(true); 
            }
            else if (slot != -1)
            {
                Debug.Log("Slot: " + slot + "Current selected tutorial: " + TutorialSteps[currentTutorialStep].tutorialUIState);
                // Overwrites the inherited cardIndex. Each listed slot must match a card on the
                // table, because a missing slot gives -1 here.
                cardIndex = CardsOnTable.FindIndex((card) => (card.CardSlot == slot));
                CardsOnTable[cardIndex].SetCardActive(true);
                TutorialArrows[index].GetComponent<HintArrowBehaviour>().Init(this, slot, null);
                TutorialArrows[index].SetActive(true);
            }
            else
            {
                TutorialArrows[index].GetComponent<HintArrowBehaviour>().Init(this, -2, cardGameLayout.DeckHolder);
                TutorialArrows[index].SetActive(true);
            }
            index++;
        }
    }

    protected override void OnCardMoveToPileEvent(CardGamelogic cgl)
    {
        // A card reaching a pile shows the next step. For example, matching slots 22 and 24 moves
        // on to selecting the king in slot 23.
        base.OnCardMoveToPileEvent(cgl);
        if (TutorialFinish)
        {
            return;
        }
        ShowTutorial();
    }

    public override void OnGameWin(CardGamelogic cgl)
    {
        // Replaces the base win handling with the tutorial win screen; base.OnGameWin is not
        // called.
        UIManager.Instance.ChangeState(UIState.GAME_WIN_TUTORIAL);
    }

    protected override void OnValidMoveEvent(CardGamelogic cgl)
    {
        base.OnValidMoveEvent(cgl);
        if (TutorialFinish)
        {
            return;
        }
        // NONE has no prefab list in the tutorial map, so this clears the overlay while the move
        // completes.
        m_tutorialUIMananger.ChangeState(UIState.NONE);
        foreach (var hint in TutorialArrows)
        {
            hint.SetActive(false);
        }
    }

    protected override void OnDrawCardEvent(CardGamelogic cgl)
    {
        base.OnDrawCardEvent(cgl);

        if (TutorialFinish)
        {
            return;
        }
        // From TUTORIAL_DRAW_CARD (step 3), a draw shows step 4. From TUTORIAL_IDLE (step 2), the
        // extra increment skips step 3: the counter goes to 3, ShowTutorial raises it to 4, and
        // the match of slots 25 and 28 is shown.
        if (m_tutorialUIMananger.currentState == UIState.TUTORIAL_DRAW_CARD)
        {
            ShowTutorial();
        }
        else if (m_tutorialUIMananger.currentState == UIState.TUTORIAL_IDLE)
        {
            currentTutorialStep++;
            ShowTutorial();
        }
    }
}
