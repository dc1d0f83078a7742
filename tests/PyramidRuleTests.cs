/*
 * Tests PyramidLogic's pairing rules on small hand-built tables, stepping the engine directly
 * instead of going through the host. One test taps cards to check that pairs must total thirteen,
 * that kings leave alone, and that a card covered twice is freed only when both covers leave.
 * Another checks that the autocomplete and hint searches agree on which moves exist. The last
 * checks that a card in flight snaps to its slot when the orientation changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CardGameFramework;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class PyramidRuleTests
{
    [Fact]
    public void TapsRemoveThirteensAndACardCoveredTwiceFreesOnlyWhenBothCoversLeave()
    {
        using Table table = new Table();
        PyramidLogic logic = table.Logic;
        // A 5 covered by a 6 and a king, as slot 0 is covered by slots 1 and 2; a free 7 and 8.
        PyramidCardBehaviour five = table.AddCard(CardType.Spades, 5, logic.CardsOnTable, 0);
        PyramidCardBehaviour six = table.AddCard(CardType.Heart, 6, logic.CardsOnTable, 1);
        PyramidCardBehaviour king = table.AddCard(CardType.Diamond, 13, logic.CardsOnTable, 2);
        PyramidCardBehaviour seven = table.AddCard(CardType.Club, 7, logic.CardsOnTable, 3);
        PyramidCardBehaviour eight = table.AddCard(CardType.Heart, 8, logic.CardsOnTable, 4);
        // Each AddBlockedCard call records one cover of five, so five has two covers to lose.
        six.AddBlockedCard(five);
        king.AddBlockedCard(five);
        five.SetCardInActive(false);
        Engine.Step(); // Start

        int invalidMoves = 0;
        Action<CardGamelogic> countInvalid = _ => invalidMoves++;
        // InValidMoveEvent is static, so the handler is removed in finally to keep it from
        // counting moves in later tests.
        CardGamelogic.InValidMoveEvent += countInvalid;
        try
        {
            logic.OnTapCard(five);
            Assert.False(five.GlowObject.activeSelf); // a covered card cannot be selected

            logic.OnTapCard(six);
            logic.OnTapCard(eight); // 14: rejected
            // 6 + 8 = 14 raises one invalid move and sends nothing to the pile.
            Assert.Equal(1, invalidMoves);
            Assert.False(logic.isCardMoving);
            Assert.Empty(logic.CardsOnPile);
            six.OnFinishAnimation(); // the end of the shake, as the animator state's exit reports it
            eight.OnFinishAnimation();

            logic.OnTapCard(six);
            logic.OnTapCard(seven); // 13: both go to the pile
            Table.RunUntil(() => !logic.isCardMoving);
            Assert.Equal(new CardBehaviour[] { six, seven }, logic.CardsOnPile);
            // The remaining table cards keep their original order, with six and seven taken out.
            Assert.Equal(new CardBehaviour[] { five, king, eight }, logic.CardsOnTable);
            Assert.False(five.CanMove()); // the king still covers it
            Assert.False(five.Interactable);

            logic.OnTapCard(king); // a king goes alone
            Table.RunUntil(() => !logic.isCardMoving);
            Assert.Equal(new CardBehaviour[] { six, seven, king }, logic.CardsOnPile);
            Assert.True(five.CanMove());
            Assert.True(five.Interactable);
            // Neither the valid pair nor the lone king counted as an invalid move.
            Assert.Equal(1, invalidMoves);
        }
        finally
        {
            CardGamelogic.InValidMoveEvent -= countInvalid;
        }
    }

    [Fact]
    public void MoveSearchSeesOnlyFreeKingsAndFreePairs()
    {
        using Table table = new Table();
        List<CardBehaviour> cards = table.Logic.CardsOnTable;
        PyramidCardBehaviour six = table.AddCard(CardType.Heart, 6, cards, 0);
        PyramidCardBehaviour seven = table.AddCard(CardType.Club, 7, cards, 1);
        table.AddCard(CardType.Spades, 5, cards, 2);
        PyramidCardBehaviour king = table.AddCard(CardType.Diamond, 13, cards, 3);

        // Blocker counts are set directly, without linking covering cards, so each step changes
        // exactly what both searches see.
        six.numberOfBlockerCards = 1;
        king.numberOfBlockerCards = 2;
        AssertMoves(table.Logic, cards); // 6 + 7 and the king are covered; 7 + 5 is no thirteen

        six.numberOfBlockerCards = 0;
        AssertMoves(table.Logic, cards, six, seven);

        king.numberOfBlockerCards = 0;
        AssertMoves(table.Logic, cards, king); // a free king is the whole answer
    }

    /// <summary>FindMoves (the autocomplete search, blockers given as a list) and CheckCardCanMove
    /// (the hint search, blockers read from the cards) must both find exactly the expected cards.</summary>
    static void AssertMoves(PyramidLogic logic, List<CardBehaviour> cards, params CardBehaviour[] expected)
    {
        List<CardBehaviour> found = new List<CardBehaviour>(), hinted = new List<CardBehaviour>();
        // FindMoves gets the counts as a separate list built from the same cards, so both searches
        // see the same table.
        bool anyFound = logic.FindMoves(cards, cards.Select(c => c.numberOfBlockerCards).ToList(), ref found);
        bool anyHinted = logic.CheckCardCanMove(cards, ref hinted);
        Assert.Equal(expected.Length > 0, anyFound);
        Assert.Equal(expected.Length > 0, anyHinted);
        // Names are sorted before comparing, so the order in which either search reports cards
        // does not matter.
        Assert.Equal(expected.Select(c => c.name).OrderBy(n => n), found.Select(c => c.name).OrderBy(n => n));
        Assert.Equal(expected.Select(c => c.name).OrderBy(n => n), hinted.Select(c => c.name).OrderBy(n => n));
    }

    [Fact]
    public void ACardMovingWhenTheScreenTurnsSnapsToItsSlot()
    {
        using Table table = new Table();
        PyramidCardBehaviour card = table.AddCard(CardType.Club, 4, table.Logic.CardsOnTable, 5);
        Engine.Step(); // Start
        ScreenOrientation before = OrientationController.CurrentScreenOrientation;
        // The orientation is static, so it is put back in finally for the other engine tests.
        try
        {
            table.Logic.StartCoroutine(card.MoveCardCoroutine(new Vector3(2, 2, 3.2f), 1f));
            // One step starts the coroutine, so the card is off its slot before the turn.
            Engine.Step();
            Assert.NotEqual(table.Layout.CardSlots[5], card.transform.position);
            // Switches to whichever of Portrait and LandscapeLeft is not current, so the
            // orientation always changes.
            OrientationController.CurrentScreenOrientation = before == ScreenOrientation.LandscapeLeft ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;
            Engine.Step();
            // A single step after the change puts the card exactly on its slot instead of letting
            // the move continue.
            Assert.Equal(table.Layout.CardSlots[5], card.transform.position);
        }
        finally { OrientationController.CurrentScreenOrientation = before; }
    }
}
