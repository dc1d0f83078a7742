using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The Klondike table (host option klondike), seed 1 unless said. Moves: a card code taps
/// it, "-" taps the stock, "a>b" drags a onto b (f1..f4 foundations, c1..c7 column tops),
/// u and h click Undo and Hint. Screens[2 + i] is the screen after move i.</summary>
public class KlondikeTests
{
    static HostRun Play(string moves, int seed = 1, string more = "")
    {
        string script = string.Join("\n", moves.Split(' ').Where(m => m != "").Select(m => m == "-" ? "tap deck" : m == "u" ? "click Undo"
            : m == "h" ? "click Hint" : m.Contains(">") ? "drag " + m.Replace(">", " ") : "tap " + m));
        return new HostRun("click No\nclick Classic\n" + script + "\n" + more, null, seed, "klondike");
    }

    static string Dashes(int n) { return " " + string.Join(" ", Enumerable.Repeat("-", n)) + " "; }

    /// <summary>A column's cards top to bottom, * when face down.</summary>
    static string Col(string screen, int n) { return string.Join(" ", HostRun.Row(screen, "column " + n).Select(c => c.Substring(c.IndexOf(':') + 1))); }

    static string Line(string screen, string name) { return Regex.Match(screen, "^" + name + ": (.*?)\r?$", RegexOptions.Multiline).Groups[1].Value; }

    static string Table(string screen) { return Regex.Match(screen, @"table:[\s\S]*?stock: .*").Value; }

    [Fact]
    public void DealsSevenColumnsWithTheLastCardsFaceUpAndAnOpeningMove()
    {
        HostRun run = Play("h");
        string deal = run.Screens[2];
        for (int n = 1; n <= 7; n++)
        {
            string[] cards = HostRun.Row(deal, "column " + n);
            Assert.Equal(n, cards.Length);
            Assert.All(cards, c => Assert.Equal(c != cards.Last(), c.EndsWith("*")));
        }
        Assert.Equal("- - - -", Line(deal, "foundations"));
        Assert.Equal("24  drawn: - (0)", Line(deal, "stock"));
        Assert.Equal("AH, f1", Line(run.Last, "arrows"));
        Assert.DoesNotContain("Pair two cards", deal); // the pyramid's tip
    }

    [Fact]
    public void KeepsItsDataApartFromAPausedPyramidGame()
    {
        string data = HostRun.NewDataPath();
        new HostRun("click No\nclick Classic\npause", data);
        string deal = new HostRun("click No\nclick Classic", data, 1, "klondike").Last;
        Assert.Equal(7, HostRun.Row(deal, "column 7").Length);
        Assert.True(File.Exists(Path.Combine(data, "Pyramid_Solitaire_Data.json")));
    }

    [Fact]
    public void TapsGoToAFoundationOntoACardAndAKingIntoAnEmptyColumnAndUndoTakesEachBack()
    {
        HostRun run = Play("AH 5S 3D JC - KD u u u u u u AH 10D>JC");
        string[] s = run.Screens;
        Assert.Equal("AH - - -", Line(s[3], "foundations"));
        Assert.Equal("3S* JS* JD* 2S* 7S* 10D", Col(s[3], 7));
        Assert.Equal("9C* 2C* 5C* 2D* 2H* 6H 5S", Col(s[4], 6));
        Assert.Equal("10C* KS* 6C", Col(s[4], 4));
        Assert.Equal("JH* QH JC", Col(s[6], 3));
        Assert.Equal("", Col(s[6], 1));
        Assert.Equal("KD", Col(s[8], 1));
        Assert.Equal("23  drawn: - (0)", Line(s[8], "stock"));

        Assert.Equal("23  drawn: KD (1)", Line(s[9], "stock"));
        Assert.Equal("", Col(s[9], 1));
        Assert.Equal("24  drawn: - (0)", Line(s[10], "stock"));
        Assert.Equal("JC", Col(s[11], 1));
        Assert.Equal("JH* QH* 3D", Col(s[12], 3));
        Assert.Equal(Table(s[2]), Table(s[14]));
        Assert.Equal("JC 10D", Col(run.Last, 1)); // uncovered, covered again by an undo, uncovered again: free
    }

    [Fact]
    public void DragsMoveByWhereTheCardIsDroppedAndADropOnNothingReturnsIt()
    {
        string[] s = Play("AH>f2 5S>6H 3D>4S JC>QH 3C>c1 - KD>c1").Screens;
        Assert.Equal("- AH - -", Line(s[3], "foundations"));
        Assert.EndsWith("6H 5S", Col(s[4], 6));
        Assert.Equal("JH* QH JC", Col(s[6], 3));
        Assert.Contains("sound: invalidMoveSound", s[7]);
        Assert.Equal("9D* 3C", Col(s[7], 2));
        Assert.Equal("KD", Col(s[9], 1));
    }

    [Fact]
    public void DrawnCardsPlayOntoTheTableAndTheFoundationsAndAnEmptyStockRefreshes()
    {
        HostRun run = Play("AH 5S - - 4H" + Dashes(12) + "AC" + Dashes(11));
        Assert.Equal("22  drawn: 4H (2)", Line(run.Screens[6], "stock"));
        Assert.EndsWith("6H 5S 4H", Col(run.Screens[7], 6));
        Assert.Equal("22  drawn: KD (1)", Line(run.Screens[7], "stock"));
        Assert.Equal("AH AC - -", Line(run.Screens[20], "foundations"));
        Assert.Equal("0  drawn: 6D (22)", Line(run.Screens[30], "stock"));
        Assert.Equal("21  drawn: KD (1)", Line(run.Last, "stock"));
    }

    [Fact]
    public void HintShowsAMoveOntoACardAKingIntoAnEmptyColumnAndNoPreviewOfADraw()
    {
        string[] s = Play("AH h 3D JC - h").Screens;
        Assert.Equal("5S, 6H", Line(s[4], "arrows"));
        Assert.Equal("drawn KD, c1", Line(s[8], "arrows"));
        Assert.Equal(3, HostRun.Count(s[8], "Hints"));

        string onlyDraw = Play("h", 28).Last; // no table move: the draw preview is skipped in Classic
        Assert.DoesNotContain("arrows:", onlyDraw);
        Assert.Equal(4, HostRun.Count(onlyDraw, "Hints"));
    }

    [Fact]
    public void AutocompleteWaitsForAnEmptyDrawnPileThenFinishesTheFoundationsAndWins()
    {
        HostRun run = Play("3D 5S AH 10D 6H 2H 2D JC - KD - 4H 3C - QS - 9S - 4D - - - - 8H 7S 2S JD - 10H - 5H 4S 8S - 3H - - AC"
            + " - - AS - - - - - AD - 7D 6C QH - - 6D 5C 2C 8D 7C 9C KS 9D KC - QD JS - 10S 10C - - - KH - - QC - 9H 8C 2D 3C 4C - 6S - 5D 2S",
            1, "click Autocomplete\nwait 20");
        string[] s = run.Screens;
        Assert.Equal("0  drawn: 5D (2)", Line(s[83], "stock"));
        Assert.Contains("buttons: Undo, Hint", s[83]);
        Assert.Contains("buttons: Undo (disabled), Hint (disabled)", s[88]);
        Assert.Equal("GAME_WIN", HostRun.State(run.Last));
        Assert.Equal("KH KC KS KD", Line(run.Last, "foundations"));
        Assert.DoesNotContain("Time: 00:00", run.Last);
    }
}
