/*
 * Checks undo, hint and the no-more-moves notice by playing scripted HostRun launches on fixed
 * deals and reading stock, drawn, pile, row and counter fields from the screens by index. The
 * third HostRun argument is the seed, and a null second argument gives a fresh data directory.
 * Without a server, running out of undos leads to the offline prompt.
 */
using System.Linq;
using Xunit;

/// <summary>Undo, hint and the out-of-moves notice on the seed 167 Classic deal (see PlayTests) and the
/// seed 1 Strategy deal.</summary>
public class UndoHintTests
{
    /// <summary>
    /// Each tap starts with a newline, so the result can follow a command directly; Taps(0) is
    /// empty.
    /// </summary>
    static string Taps(int n) { return string.Concat(Enumerable.Repeat("\ntap deck", n)); }

    [Fact]
    public void UndoTakesBackAKingADrawARefreshAndAPairUntilItsCountRunsOut()
    {
        // Counting from the start screen: [2] Classic, [3]–[9] seven taps, [10] tap KC, [11] and
        // [12] undos, [13]–[31] nineteen taps, [32] Undo, [33] drag, [34] Undo, [35]–[41] seven
        // more undos. The counter reaches 0 at [40], so [41] tries one undo too many.
        HostRun run = new HostRun("click No\nclick Classic" + Taps(7) + "\ntap KC\nclick Undo\nclick Undo" + Taps(19)
            + "\nclick Undo\ndrag QS AD\nclick Undo" + string.Concat(Enumerable.Repeat("\nclick Undo", 7)), null, 167);
        string[] s = run.Screens;
        Assert.Contains("Undos: 10", s[9]);
        Assert.Contains("stock: 17  drawn: 8D (6)  pile: 1", s[10]);
        Assert.Contains("stock: 17  drawn: KC (7)  pile: 0", s[11]); // the king is back on the drawn pile
        Assert.Contains("stock: 18  drawn: 8D (6)  pile: 0", s[12]); // and KC back in the stock
        Assert.Contains("Undos: 8", s[12]);
        Assert.Contains("stock: 23  drawn: 9C (1)", s[31]); // a refresh
        Assert.Contains("stock: 0  drawn: JS (24)", s[32]); // taken back
        Assert.Equal(new[] { "21:10C", "22:2S", "23:JH", "24:JC", "26:10D" }, HostRun.Row(s[33], "row 7"));
        Assert.Equal(new[] { "21:10C", "22:2S", "23:JH", "24:JC", "25:QS", "26:10D", "27:AD" }, HostRun.Row(s[34], "row 7"));
        Assert.Contains("stock: 0  drawn: JS (24)  pile: 0", s[34]);
        Assert.Contains("Undos: 0", s[40]);
        Assert.DoesNotContain("No internet connection.", s[40]);
        Assert.Contains("No internet connection.", s[41]); // offline, the prompt instead of an undo
        Assert.Contains("stock: 6  drawn: 8S (18)", s[41]);
    }

    [Fact]
    public void HintShowsAPairADrawAKingAndARefreshAndItsArrowsGoAtTheNextTouch()
    {
        // Counting from the start screen: [3] first Hint, [4] tap 10C, [7] second Hint, [15] third
        // Hint after seven taps, [33] fourth Hint after seventeen more, [34] Undo.
        HostRun run = new HostRun("click No\nclick Classic\nclick Hint\ntap 10C\ndrag QS AD\ndrag JC 2S\nclick Hint"
            + Taps(7) + "\nclick Hint" + Taps(17) + "\nclick Hint\nclick Undo", null, 167);
        string[] s = run.Screens;
        Assert.Contains("arrows: QS, AD", s[3]);
        Assert.Contains("Hints: 4", s[3]);
        Assert.DoesNotContain("arrows:", s[4]);
        Assert.Contains("arrows: deck", s[7]);
        Assert.Contains("stock: 24", s[7]); // the draw was only shown
        Assert.Contains("arrows: drawn KC", s[15]);
        Assert.Contains("arrows: deck", s[33]);
        Assert.Contains("stock: 0  drawn: JS (24)", s[33]); // the refresh was only shown
        Assert.Contains("Hints: 1", s[33]);
        Assert.DoesNotContain("arrows:", s[34]); // pressing a button is a touch too
    }

    [Fact]
    public void OutOfMovesNoticeFollowsAPileMoveWithNoMoveLeftUnlessUndone()
    {
        // [6] follows "wait 5" after the undo; [8] is "show" after the pair is made again; [9] is
        // "wait 4", when the notice appears; Last is OK.
        HostRun run = new HostRun("click No\nclick Classic\ndrag QS AD\ndrag JC 2S\nclick Undo\nwait 5\ndrag JC 2S\nshow\nwait 4\nclick OK", null, 167);
        Assert.DoesNotContain("No more moves!", run.Screens[6]);
        Assert.DoesNotContain("No more moves!", run.Screens[8]);
        Assert.Contains("No more moves!", run.Screens[9]);
        Assert.DoesNotContain("No more moves!", run.Last);
    }

    [Fact]
    public void StrategyHintWithNoMoveLeftShowsTheNotice()
    {
        // Screens[10] follows the last drag; the final Hint finds no move left.
        HostRun run = new HostRun("click No\nclick Strategy\ntap KC\ndrag 8D 5C\ndrag 7H 6S\ndrag 7S 6C\ndrag JH 2C\ndrag 4H 9D\ndrag 8H 5H\ndrag QC AH\nclick Hint");
        Assert.DoesNotContain("No more moves!", run.Screens[10]);
        Assert.Contains("No more moves!", run.Last);
        Assert.Contains("Hints: 5", run.Last); // the hint is given back
    }
}
