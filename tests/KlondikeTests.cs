/*
 * Plays Klondike through the host by turning a short move notation into host commands, then reads
 * columns, foundations, stock and hint arrows back from the printed screens. Each test checks a
 * rule by the cards it moves: taps and drags to foundations and columns, undo back to the deal,
 * stock refresh, hints, and autocomplete to a win. One test checks that Klondike and Pyramid saves
 * on one data folder stay apart.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The Klondike table (host option klondike), seed 722 unless said. Moves: a card code taps
/// it, "-" taps the stock, "a>b" drags a onto b (f1..f4 foundations, c1..c7 column tops),
/// u and h click Undo and Hint. Screens[2 + i] is the screen after move i.</summary>
public class KlondikeTests
{
    static HostRun Play(string moves, int seed = 722, string more = "")
    {
        // Tokens are checked in order: "-", then "u" and "h", then any ">" as a drag, and
        // everything else as a tap. Splitting on single spaces leaves empty tokens where spaces
        // are doubled, and these are dropped.
        string script = string.Join("\n", moves.Split(' ').Where(m => m != "").Select(m => m == "-" ? "tap deck" : m == "u" ? "click Undo"
            : m == "h" ? "click Hint" : m.Contains(">") ? "drag " + m.Replace(">", " ") : "tap " + m));
        // The two leading commands put move 1 at Screens[3]. The "more" commands run after the
        // last move.
        return new HostRun("click No\nclick Classic\n" + script + "\n" + more, null, seed, "klondike");
    }

    /// <summary>
    /// Dashes(3) is " - - - ". The outer spaces keep the codes joined around it apart, so "AH" +
    /// Dashes(2) + "2H" becomes "AH - - 2H".
    /// </summary>
    static string Dashes(int n) { return " " + string.Join(" ", Enumerable.Repeat("-", n)) + " "; }

    /// <summary>A column's cards top to bottom, * when face down.</summary>
    static string Col(string screen, int n) { return string.Join(" ", HostRun.Row(screen, "column " + n).Select(c => c.Substring(c.IndexOf(':') + 1))); }

    /// <summary>
    /// A lazy capture followed by an optional \r keeps a Windows line end out of the value.
    /// </summary>
    static string Line(string screen, string name) { return Regex.Match(screen, "^" + name + ": (.*?)\r?$", RegexOptions.Multiline).Groups[1].Value; }

    /// <summary>
    /// Lazy [\s\S] spans lines and stops at the first stock line, so two snapshots compare the
    /// whole table together with the stock.
    /// </summary>
    static string Table(string screen) { return Regex.Match(screen, @"table:[\s\S]*?stock: .*").Value; }

    [Fact]
    public void DealsSevenColumnsWithTheLastCardsFaceUpAndAnOpeningMove()
    {
        HostRun run = Play("h");
        // Screens[2] is the deal, before the hint at Screens[3].
        string deal = run.Screens[2];
        for (int n = 1; n <= 7; n++)
        {
            string[] cards = HostRun.Row(deal, "column " + n);
            Assert.Equal(n, cards.Length);
            Assert.All(cards, c => Assert.Equal(c != cards.Last(), c.EndsWith("*")));
        }
        Assert.Equal("- - - -", Line(deal, "foundations"));
        // 24 cards in the stock plus 1 + 2 + ... + 7 = 28 dealt makes 52.
        Assert.Equal("24  drawn: - (0)", Line(deal, "stock"));
        Assert.Equal("AH, f1", Line(run.Last, "arrows"));
        Assert.DoesNotContain("Pair two cards", deal); // the pyramid's tip
    }

    [Fact]
    public void KeepsItsDataApartFromAPausedPyramidGame()
    {
        string data = HostRun.NewDataPath();
        new HostRun("click No\nclick Classic\npause", data);
        // A Klondike launch on the same folder deals afresh instead of resuming the paused pyramid
        // game, and the pyramid save is left in place.
        string deal = new HostRun("click No\nclick Classic", data, 1, "klondike").Last;
        Assert.Equal(7, HostRun.Row(deal, "column 7").Length);
        Assert.True(File.Exists(Path.Combine(data, "Pyramid_Solitaire_Data.json")));
    }

    [Fact]
    public void TapsGoToAFoundationOntoACardAndAKingIntoAnEmptyColumnAndUndoTakesEachBack()
    {
        HostRun run = Play("AH 5D 4C 3D - - KD u u u u u u u AH 3D>4C");
        string[] s = run.Screens;
        // Screens 3, 4, 6 and 9 follow AH, 5D, 3D and KD. Screens 10 to 16 follow the seven undos,
        // and the last two moves are at 17 and 18.
        Assert.Equal("AH - - -", Line(s[3], "foundations"));
        Assert.Equal("3D", Col(s[3], 2));
        Assert.Equal("8H* 8S* 6S* 5S* 6C 5D", Col(s[4], 5));
        Assert.Equal("4D* 10H", Col(s[4], 3));
        Assert.Equal("10D* QD* QH", Col(s[6], 4));
        Assert.EndsWith("6C 5D 4C 3D", Col(s[6], 5));
        Assert.Equal("", Col(s[6], 2));
        Assert.Equal("KD", Col(s[9], 2));
        // KD, the second card drawn, went to the empty column, so QS is left as the only drawn
        // card.
        Assert.Equal("22  drawn: QS (1)", Line(s[9], "stock"));

        Assert.Equal("22  drawn: KD (2)", Line(s[10], "stock"));
        Assert.Equal("", Col(s[10], 2));
        Assert.Equal("24  drawn: - (0)", Line(s[12], "stock"));
        Assert.Equal("3D", Col(s[13], 2));
        Assert.Equal("10D* QD* QH* 4C", Col(s[14], 4));
        // Seven undos, one per move, bring the table and stock back to the deal.
        Assert.Equal(Table(s[2]), Table(s[16]));
        Assert.Equal("10D* QD* QH* 4C 3D", Col(run.Last, 4)); // uncovered, covered again by an undo, uncovered again: free
    }

    [Fact]
    public void DragsMoveByWhereTheCardIsDroppedAndADropOnNothingReturnsIt()
    {
        string[] s = Play("AH>f2 5D>6C 4C>5D 3D>4C 6D>c2 - - KD>c2").Screens;
        Assert.Equal("- AH - -", Line(s[3], "foundations"));
        Assert.EndsWith("6C 5D", Col(s[4], 5));
        Assert.EndsWith("6C 5D 4C 3D", Col(s[6], 5));
        // 6D dropped on the empty column 2 is refused and stays on column 6.
        Assert.Contains("sound: invalidMoveSound", s[7]);
        Assert.Equal("JC* AD* 9H* 4H* AS* 6D", Col(s[7], 6));
        Assert.Equal("KD", Col(s[10], 2));
    }

    [Fact]
    public void DrawnCardsPlayOntoTheTableAndTheFoundationsAndAnEmptyStockRefreshes()
    {
        // Moves: AH, six draws, 2H, two draws, 5H, then seventeen draws. Screens 10, 12, 13, 29
        // and 30 follow moves 8, 10, 11, 27 and 28.
        HostRun run = Play("AH" + Dashes(6) + "2H" + Dashes(2) + "5H" + Dashes(17));
        Assert.Equal("2H - - -", Line(run.Screens[10], "foundations"));
        Assert.Equal("16  drawn: 5H (7)", Line(run.Screens[12], "stock"));
        Assert.EndsWith("6C 5H", Col(run.Screens[13], 5));
        Assert.Equal("16  drawn: KC (6)", Line(run.Screens[13], "stock"));
        // With all 24 cards drawn and 2 of them played, 22 are drawn.
        Assert.Equal("0  drawn: 7C (22)", Line(run.Screens[29], "stock"));
        // Tapping the empty stock turns the 22 drawn cards back and draws one, leaving 21.
        Assert.Equal("21  drawn: QS (1)", Line(run.Last, "stock"));
    }

    [Fact]
    public void HintShowsAMoveOntoACardAKingIntoAnEmptyColumnAndNoPreviewOfADraw()
    {
        string[] s = Play("AH h 3D - - h").Screens;
        // Screen 4 is the first hint. Screen 8 is the second, after 3D and two draws.
        Assert.Equal("5D, 6C", Line(s[4], "arrows"));
        Assert.Equal("drawn KD, c2", Line(s[8], "arrows"));
        // Each hint lowers the count by one, giving 4 after one hint and 3 after two, even when no
        // arrow shows.
        Assert.Equal(3, HostRun.Count(s[8], "Hints"));

        string onlyDraw = Play("h", 26).Last; // no table move: the draw preview is skipped in Classic
        Assert.DoesNotContain("arrows:", onlyDraw);
        Assert.Equal(4, HostRun.Count(onlyDraw, "Hints"));
    }

    [Fact]
    public void AutocompleteWaitsForAnEmptyDrawnPileThenFinishesTheFoundationsAndWins()
    {
        HostRun run = Play("AH 5D 4C QH 5C 2S AC 6C 3D - - KD QS - - - JS 10H 4D>5C - 2H - KC QD - - 2C - JD - 3C - 10S - - 9S - 9D - - 3H -"
            + " - - - - - - - - 8C 7H 3S 9C 8D KH - - QC - - - - - 7S 6D AS 2S 3S 4S 5S 6S 4H 8S - JH 10C 9H AD 2D - 7D - 7C 3D 6H 5H",
            722, "click Autocomplete\nwait 20");
        string[] s = run.Screens;
        // Screen 87 follows move 85 (3D). The last two moves, 6H and 5H, empty the drawn pile, and
        // by screen 89 Undo and Hint are disabled.
        Assert.Equal("0  drawn: 6H (2)", Line(s[87], "stock"));
        Assert.Contains("buttons: Undo, Hint", s[87]);
        Assert.Contains("buttons: Undo (disabled), Hint (disabled)", s[89]);
        // Autocomplete runs at screen 90, and the twenty-second wait lets it finish.
        Assert.Equal("GAME_WIN", HostRun.State(run.Last));
        Assert.Equal("KH KC KS KD", Line(run.Last, "foundations"));
        Assert.DoesNotContain("Time: 00:00", run.Last);
    }
}
