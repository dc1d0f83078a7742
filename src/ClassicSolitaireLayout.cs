/*
 * Places the deck holder, the foundation piles and a grid of tableau slots for a classic solitaire
 * table, with one arrangement for portrait and one for landscape, each mirrored for left-handed
 * play. OnEnable builds the layout for the current orientation, starts the deal, then subscribes
 * to orientation and hand-setting changes. Both layout methods follow the same order: position the
 * deck and foundations, rebuild CardSlots and InitCardSlot, scale the holders, then offset the
 * drawn-card holder. Re-layouts triggered by those events move cards on the table to their slot's
 * new position.
 */
using CardGameFramework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runtime logic for the Solitaire Classic layout pattern.
/// </summary>
public class ClassicSolitaireLayout : CardGameLayout
{
    public Transform[] TopPile;
    public float offsetHorizontalForPiles = 1.05f;
    public float offsetVerticalForPiles;
    public float adjustForLeftHandLayout;

    public List<int> InitCardSlot = new List<int>();

    //tablet setting.
    public Vector2 Tablet_LandScape_LeftHand_DeckHolder_Pos;
    public Vector2 Tablet_LandScape_LeftHand_TopPile_Pos;
    public Vector2 Tablet_LandScape_LeftHand_Start_Pos;


    private Vector3 GetWolrdPosition(Vector2 pos)
    {
        // The depth is the camera's far clip distance minus an offset, so the point lands just in
        // front of the far plane; pos is a viewport coordinate.
        float initialZ = Camera.main.farClipPlane - offsetOnCameraFarClipPlane;        
        return Camera.main.ViewportToWorldPoint(new Vector3(pos.x, pos.y, initialZ));
    }
    

    private void OnEnable()
    {
        CardSlots = new List<Vector3>();

        if (OrientationController.CurrentScreenOrientation == ScreenOrientation.LandscapeLeft)
        {
            CalculateLandscapeLayout();
        }
        else
        {
            CalculatePortraitLayout();
        }

        // Runs after the layout has filled CardSlots and InitCardSlot.
        StartDealCardLogic();

        GameSettings.OnRightHandSettingChange += GameSettings_OnRightHandSettingChange;
        OrientationController.OnChangeOrientation += OrientationController_OnChangeOrientation;
    }

    
    /// <summary>
    /// In portrait the piles spread sideways by card spacing times offsetHorizontalForPiles, and a
    /// rightHand of -1 mirrors them leftward; with spacing 1 and factor 1.05, pile 2 sits 2.1 units
    /// from the start. In landscape they stack downward by offsetVerticalForPiles and rightHand has
    /// no effect.
    /// </summary>
    protected void AdjustFoundationsPosition(Vector3 startFoundationPos, int rightHand = 1)
    {
        int i = 0;

        if (OrientationController.CurrentScreenOrientation == ScreenOrientation.Portrait)
        {
            foreach (Transform pile in TopPile)
            {
                pile.position = startFoundationPos +
                                rightHand * new Vector3(GetHorizontalSpaceBetweenEachCard()*offsetHorizontalForPiles * i, 0);

                i++;
            }
        }
        else
        {
            foreach (Transform pile in TopPile)
            {
                pile.position = startFoundationPos - new Vector3(0, offsetVerticalForPiles * i);

                i++;
            }
        }
    }

    protected override void CalculatePortraitLayout()
    {
        if (GameSettings.RightHandLayout)
        {
            DeckHolder.position = DeckHolderPosition;
            AdjustFoundationsPosition(TopPilePosition);            
        }
        else
        {
            // For left-handed play the deck takes the foundations' usual spot, and the foundations
            // start at the deck's spot and run leftward.
            DeckHolder.position = TopPilePosition;
            AdjustFoundationsPosition(DeckHolderPosition, -1);
        }

        GenerateSlots(StartLayoutPosition, HorizontalSpace, VerticalSpace);
        ScaleCardHolders();
        AdjustDrawnCardHolder(GameSettings.RightHandLayout);
    }

    protected override void CalculateLandscapeLayout()
    {
        Vector3 newStartPos = Vector3.zero;

        if (GameSettings.RightHandLayout)
        {
            DeckHolder.position = DeckHolderPosition;
            AdjustFoundationsPosition(TopPilePosition);
            newStartPos = StartLayoutPosition;
        }
        else
        {
            // Left-handed landscape on a tablet uses the three inspector viewport positions
            // instead of swapping, and its foundations are not mirrored.
            if (IsTablet)
            {
                DeckHolder.position = GetWolrdPosition(Tablet_LandScape_LeftHand_DeckHolder_Pos);
                AdjustFoundationsPosition(GetWolrdPosition(Tablet_LandScape_LeftHand_TopPile_Pos));
                newStartPos = GetWolrdPosition(Tablet_LandScape_LeftHand_Start_Pos);
            }
            else
            {
                newStartPos = StartLayoutPosition + new Vector3(adjustForLeftHandLayout, 0);
                DeckHolder.position = TopPilePosition;
                AdjustFoundationsPosition(DeckHolderPosition, -1);
            }
        }

        GenerateSlots(newStartPos, HorizontalSpace, VerticalSpace);
        ScaleCardHolders();
        AdjustDrawnCardHolder(GameSettings.RightHandLayout);
    }
    
    /// <summary>
    /// Builds 21 rows of 7 slots centred on startPos, so the index is row*7 + col + 3. Each lower
    /// row steps down by verticalSpace and shifts in z by offsetOnZ. InitCardSlot collects the
    /// slots where the column count numDown is at least the row. That gives a staircase of 7+6+…+1
    /// = 28 slots, since row 7 never qualifies. For example, row 2 adds indices 16 to 20.
    /// </summary>
    void GenerateSlots(Vector3 startPos,float horizontalSpace,float verticalSpace)
    {
        int index = 0;

        // Clearing both lists lets the method run on every re-layout without duplicating slots.
        if (CardSlots.Count > 0)
        {
            CardSlots.Clear();
        }

        if (InitCardSlot.Count > 0)
        {
            InitCardSlot.Clear();
        }

        //go through row from top down to bottom
        for (int row = 0; row < 21; row++)
        {
            int numDown = 0;

            for (int col = -3; col < 4; col++)
            {
                Vector3 pos = startPos + new Vector3(col*horizontalSpace, -row*verticalSpace, -row*offsetOnZ);

                //add current pos slot to our list
                CardSlots.Add(pos);

                //check if it is the card owned by Row, so it will close up
                if (numDown >= row && row <= 7)
                {
                    InitCardSlot.Add(index);
                }

                index++;
                numDown++;
            }
        }
    }

    void ScaleCardHolders()
    {
        DeckHolder.localScale = new Vector3(CardScaleMultiply, CardScaleMultiply, DeckHolder.localScale.z);
        CardHolder.localScale = new Vector3(CardScaleMultiply, CardScaleMultiply, CardHolder.localScale.z);

        foreach (Transform pile in TopPile)
        {
            pile.localScale = new Vector3(CardScaleMultiply, CardScaleMultiply, pile.localScale.z);
        }
    }

    public override List<int> GetInitCardSlots()
    {
        return InitCardSlot;
    }

    protected override void StartDealCardLogic()
    {
        cardGameLogic.DealCards();
    }

    protected void AdjustDrawnCardHolder(bool righHandLayout)
    {
        if (righHandLayout)
        {
            // The drawn-card holder's local x offset flips sign with the hand setting.
            DrawnCardHolder.localPosition = new Vector3(-0.3f, 0f, 0);
        }
        else
        {
            DrawnCardHolder.localPosition = new Vector3(0.3f, 0, 0);
        }
    }

    public override Transform GetTopPileTransform(int i = 0)
    {
        // i follows the order in which AdjustFoundationsPosition lays out the piles.
        return TopPile[i];
    }

    private void OrientationController_OnChangeOrientation(ScreenOrientation orientation)
    {
        // The layout is recomputed in ChangeLayout after a 0.2 second wait, not at once.
        StartCoroutine(ChangeLayout(orientation));
    }

    IEnumerator ChangeLayout(ScreenOrientation orientation)
    {
        yield return new WaitForSeconds(0.2f);

        // Any other orientation leaves the layout as it is, but the cards below are still snapped
        // to their slots.
        if (orientation == ScreenOrientation.LandscapeLeft)
        {
            CalculateLandscapeLayout();
        }
        else if (orientation == ScreenOrientation.Portrait)
        {
            CalculatePortraitLayout();
        }

        // Every card on the table, including cards stacked on a parent, is moved to its slot's
        // recalculated position.
        foreach (CardBehaviour card in cardGameLogic.CardsOnTable)
        {
            card.transform.position = cardGameLogic.GetSlotPosition(card.CardSlot);
        }
    }
    
    private void GameSettings_OnRightHandSettingChange(bool righHandOn)
    {
        if (OrientationController.CurrentScreenOrientation == ScreenOrientation.LandscapeLeft)
        {           
            CalculateLandscapeLayout();                
            // Unlike ChangeLayout, only cards with no parentCard are repositioned here.
            foreach (CardBehaviour card in cardGameLogic.CardsOnTable)
            {
                if (card.parentCard == null)
                {
                    card.transform.position = cardGameLogic.GetSlotPosition(card.CardSlot);
                }
            }
        }
        else
        {           
            // The portrait tableau starts at StartLayoutPosition for either hand, so only the
            // deck, foundations and drawn-card holder move, and slots are not regenerated.
            if (righHandOn)
            {
                DeckHolder.position = DeckHolderPosition;
                AdjustFoundationsPosition(TopPilePosition);
            }
            else
            {
                DeckHolder.position = TopPilePosition;
                AdjustFoundationsPosition(DeckHolderPosition, -1);
            }
            AdjustDrawnCardHolder(righHandOn);
        }
    }

}
