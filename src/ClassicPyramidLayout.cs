/*
 * Lays out a seven-row pyramid of 28 card slots and places the deck holder, top pile and
 * drawn-card holder for the current orientation and handedness. OnEnable computes all of this,
 * starts the deal through the game logic and subscribes to the hand-setting, orientation and
 * deal-finished events. A hand change swaps the deck holder and top pile. An orientation change
 * rebuilds the slots and snaps the table cards to their new places. Portrait and landscape each
 * use their own position, spacing and scale values from CardGameLayout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CardGameFramework;

public class ClassicPyramidLayout : CardGameLayout
{
    /// <summary>
    /// Rows hold 1 to 7 cards, and 1+2+3+4+5+6+7 = 28.
    /// </summary>
    [HideInInspector]
    public const int CardSlotsInPyramid = 28;
    [HideInInspector]
    public const int Pyramid_Row_Count = 7;

    public Transform TopPile;

    void OnEnable()
    {
        // The argument only sets capacity; the Calculate methods fill the list.
        CardSlots = new List<Vector3>(CardSlotsInPyramid);

        Vector3 shufflePos, dealTopPos;
        if (OrientationController.CurrentScreenOrientation == ScreenOrientation.LandscapeLeft)
        {
            shufflePos = Landscape_DeckHolderPosition;
            dealTopPos = Landscape_TopPilePosition;
            CalculateLandscapeLayout();
        }
        else
        {
            shufflePos = Portrait_DeckHolderPosition;
            dealTopPos = Portrait_TopPilePosition;
            CalculatePortraitLayout();
        }

        // Left-handed play swaps the two positions, so the deck holder goes where the top pile
        // would be and the top pile goes where the deck holder would be.
        if (GameSettings.RightHandLayout)
        {
            DeckHolder.position = shufflePos;
            TopPile.position = dealTopPos;
        }
        else
        {
            DeckHolder.position = dealTopPos;
            TopPile.position = shufflePos;
        }

        AdjustDrawnCardHolder(GameSettings.RightHandLayout);
        // Dealing starts only after the slots and holder positions are set for this orientation.
        StartDealCardLogic();

        GameSettings.OnRightHandSettingChange += ChangeLayoutForGameSettings;
        OrientationController.OnChangeOrientation += OrientationController_OnChangeOrientation;
        CardGamelogic.FinishDealCardsEvent += CardGamelogic_FinishDealCardsEvent;
    }

    void OnDisable()
    {
        GameSettings.OnRightHandSettingChange -= ChangeLayoutForGameSettings;
        OrientationController.OnChangeOrientation -= OrientationController_OnChangeOrientation;
        CardGamelogic.FinishDealCardsEvent -= CardGamelogic_FinishDealCardsEvent;
    }

    private void CardGamelogic_FinishDealCardsEvent(CardGamelogic obj)
    {

    }

    /// <summary>
    /// Swaps the deck holder and top pile instead of recomputing their places. This matches the
    /// OnEnable placement because GameSettings raises the event only on a real change, so each call
    /// flips between the two arrangements. The bool only decides the drawn-card holder side.
    /// </summary>
    void ChangeLayoutForGameSettings(bool righHandOn)
    {
        Vector3 temp = DeckHolder.transform.position;
        DeckHolder.transform.position = TopPile.position;
        TopPile.position = temp;

        AdjustDrawnCardHolder(righHandOn);
    }

    protected void AdjustDrawnCardHolder(bool righHandLayout)
    {
		// Strategy mode leaves the drawn-card holder where it is; otherwise it sits at local x
		// -0.3 for right-hand play and +0.3 for left-hand play.
		if (GameModeManager.currentGameMode == GameModeManager.GameMode.Strategy) {
			return;
		}
        //move DrawnCardHolder depending on layout setting of right-hand or left-hand
        if (righHandLayout)
        {
            DrawnCardHolder.localPosition = new Vector3(-.3f, 0f, 0);
        }
        else
        {
            DrawnCardHolder.localPosition = new Vector3(.3f, 0f, 0);
        }
    }

    protected override void StartDealCardLogic()
    {
        cardGameLogic.DealCards();
    }

    /// <summary>
    /// Slots are added row by row from the top and left to right: index 0 is the apex, 1 and 2 are
    /// the second row, and 21 to 27 are the bottom row. Each row drops by the vertical spacing and
    /// shifts z by -offsetOnZ. It is centered by starting i times horizontalSpace / 2 left of the
    /// start x, so with a spacing of 1, row i=2 gets x offsets of -1, 0 and +1.
    /// </summary>
    protected override void CalculatePortraitLayout()
    {
        int index = 0;
        Vector3[] posArr = new Vector3[Pyramid_Row_Count];

        Vector3 startPos = Portrait_StartLayoutPosition;

        if (CardSlots.Count > 0)
            CardSlots.Clear();

        //top down
        for (int i = 0; i < Pyramid_Row_Count; i++)
        {
            posArr[i] = new Vector3(startPos.x, startPos.y - i * Portrait_verticalSpace, startPos.z - i * offsetOnZ);
            Vector3 temp = posArr[i] - new Vector3(i * Portrait_horizontalSpace / 2, 0f, 0f);
            for (int j = 0; j <= i; j++)
            {
                Vector3 pos = temp + new Vector3(j * Portrait_horizontalSpace, 0, 0);
                CardSlots.Add(pos);
                index++;
            }
        }

        // Only x and y of the holders are scaled; z keeps its current value.
        DeckHolder.localScale = new Vector3(Portrait_CardScaleMultiply, Portrait_CardScaleMultiply, DeckHolder.localScale.z);
        TopPile.localScale = new Vector3(Portrait_CardScaleMultiply, Portrait_CardScaleMultiply, TopPile.localScale.z);
        CardHolder.localScale = new Vector3(Portrait_CardScaleMultiply, Portrait_CardScaleMultiply, CardHolder.localScale.z);
    }

    /// <summary>
    /// Uses the same slot order and row math as the portrait version, with the landscape start
    /// position, spacing and scale; the loop's literal 7 equals Pyramid_Row_Count.
    /// </summary>
    protected override void CalculateLandscapeLayout()
    {
        int index = 0;
        Vector3[] posArr = new Vector3[Pyramid_Row_Count];

        Vector3 startPos = Landscape_StartLayoutPosition;

        if (CardSlots.Count > 0)
            CardSlots.Clear();

        //top down
        for (int i = 0; i < 7; i++)
        {
            posArr[i] = new Vector3(startPos.x, startPos.y - i * Landscape_verticalSpace, startPos.z - i * offsetOnZ);
            Vector3 temp = posArr[i] - new Vector3(i * Landscape_horizontalSpace / 2, 0f, 0f);
            for (int j = 0; j <= i; j++)
            {
                Vector3 pos = temp + new Vector3(j * Landscape_horizontalSpace, 0, 0);

                CardSlots.Add(pos);
                index++;
            }
        }

        //adjust the scale of the holders for the layout
        DeckHolder.localScale = new Vector3(Landscape_CardScaleMultiply, Landscape_CardScaleMultiply, DeckHolder.localScale.z);
        TopPile.localScale = new Vector3(Landscape_CardScaleMultiply, Landscape_CardScaleMultiply, TopPile.localScale.z);
        CardHolder.localScale = new Vector3(Landscape_CardScaleMultiply, Landscape_CardScaleMultiply, CardHolder.localScale.z);
    }

    /// <summary>
    /// The index is ignored because this layout has a single top pile.
    /// </summary>
    public override Transform GetTopPileTransform(int i = 0)
    {
        return TopPile;
    }

    /// <summary>
    /// Reads the editor Game view size by finding UnityEditor.GameView by name through reflection.
    /// It then invokes that type's non-public static GetSizeOfMainGameView with no instance and no
    /// arguments and unboxes the result to Vector2.
    /// </summary>
    public Vector2 GetMainGameViewSize()
    {
        System.Type T = System.Type.GetType("UnityEditor.GameView,UnityEditor");
        System.Reflection.MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        System.Object Res = GetSizeOfMainGameView.Invoke(null, null);

        return (Vector2)Res;
    }

    protected virtual void OrientationController_OnChangeOrientation(ScreenOrientation orientation)
    {
        StartCoroutine(ChangeLayout(orientation));
    }

    /// <summary>
    /// All the work runs synchronously when the coroutine starts, and the final yield only ends it
    /// a frame later. Orientations other than LandscapeLeft and Portrait leave the holders and
    /// slots as they were, but the drawn-card holder and the cards are still repositioned.
    /// </summary>
    IEnumerator ChangeLayout(ScreenOrientation orientation)
    {
        if (orientation == ScreenOrientation.LandscapeLeft)
        {
            DeckHolder.position = GameSettings.RightHandLayout ? Landscape_DeckHolderPosition : Landscape_TopPilePosition;
            TopPile.position = GameSettings.RightHandLayout ? Landscape_TopPilePosition : Landscape_DeckHolderPosition;
            CalculateLandscapeLayout();
        }
        else if (orientation == ScreenOrientation.Portrait)
        {
            DeckHolder.position = GameSettings.RightHandLayout ? Portrait_DeckHolderPosition : Portrait_TopPilePosition;
            TopPile.position = GameSettings.RightHandLayout ? Portrait_TopPilePosition : Portrait_DeckHolderPosition;
            CalculatePortraitLayout();
        }

        AdjustDrawnCardHolder(GameSettings.RightHandLayout);

        // Cards are placed directly with no tween: a y rotation of exactly 0 sends a card to the
        // deck holder's new position, and any other rotation sends it to its slot's new position.
        foreach (CardGameFramework.CardBehaviour card in cardGameLogic.CardsOnTable)
        {
            if (card.transform.eulerAngles.y == 0) //if card is still on the deck -> not play animation
            {
                card.transform.position = DeckHolder.position;
            }
            else
            { 
                card.transform.position = cardGameLogic.GetSlotPosition(card.CardSlot);
            }
        }

        yield return null;
    }
}
