using System.Linq;
using Xunit;

/// <summary>Undo, hint and the out-of-moves notice on the seed 1 deals (see PlayTests).</summary>
public class UndoHintTests
{
    static string Taps(int n) { return string.Concat(Enumerable.Repeat("\ntap deck", n)); }

    [Fact]
    public void UndoTakesBackAKingADrawARefreshAndAPairUntilItsCountRunsOut()
    {
        HostRun run = new HostRun("click No\nclick Classic" + Taps(8) + "\ntap KC\nclick Undo\nclick Undo" + Taps(18)
            + "\nclick Undo\ndrag AD QD\nclick Undo" + string.Concat(Enumerable.Repeat("\nclick Undo", 7)));
        string[] s = run.Screens;
        Assert.Contains("Undos: 10", s[10]);
        Assert.Contains("stock: 16  drawn: 3S (7)  pile: 1", s[11]);
        Assert.Contains("stock: 16  drawn: KC (8)  pile: 0", s[12]); // the king is back on the drawn pile
        Assert.Contains("stock: 17  drawn: 3S (7)  pile: 0", s[13]); // and KC back in the stock
        Assert.Contains("Undos: 8", s[13]);
        Assert.Contains("stock: 23  drawn: 6H (1)", s[31]); // a refresh
        Assert.Contains("stock: 0  drawn: 10H (24)", s[32]); // taken back
        Assert.Equal(new[] { "22:10S", "23:JH", "24:6S", "25:8C", "26:2C" }, HostRun.Row(s[33], "row 7"));
        Assert.Equal(new[] { "21:AD", "22:10S", "23:JH", "24:6S", "25:8C", "26:2C", "27:QD" }, HostRun.Row(s[34], "row 7"));
        Assert.Contains("stock: 0  drawn: 10H (24)  pile: 0", s[34]);
        Assert.Contains("Undos: 0", s[40]);
        Assert.DoesNotContain("No internet connection.", s[40]);
        Assert.Contains("No internet connection.", s[41]); // offline, the prompt instead of an undo
        Assert.Contains("stock: 6  drawn: 3H (18)", s[41]);
    }

    [Fact]
    public void HintShowsAPairADrawAKingAndARefreshAndItsArrowsGoAtTheNextTouch()
    {
        HostRun run = new HostRun("click No\nclick Classic\nclick Hint\ntap 10S\ndrag AD QD\ndrag JH 2C\nclick Hint"
            + Taps(8) + "\nclick Hint" + Taps(16) + "\nclick Hint\nclick Undo");
        string[] s = run.Screens;
        Assert.Contains("arrows: AD, QD", s[3]);
        Assert.Contains("Hints: 4", s[3]);
        Assert.DoesNotContain("arrows:", s[4]);
        Assert.Contains("arrows: deck", s[7]);
        Assert.Contains("stock: 24", s[7]); // the draw was only shown
        Assert.Contains("arrows: drawn KC", s[16]);
        Assert.Contains("arrows: deck", s[33]);
        Assert.Contains("stock: 0  drawn: 10H (24)", s[33]); // the refresh was only shown
        Assert.Contains("Hints: 1", s[33]);
        Assert.DoesNotContain("arrows:", s[34]); // pressing a button is a touch too
    }

    [Fact]
    public void OutOfMovesNoticeFollowsAPileMoveWithNoMoveLeftUnlessUndone()
    {
        HostRun run = new HostRun("click No\nclick Classic\ndrag AD QD\ndrag JH 2C\nclick Undo\nwait 5\ndrag JH 2C\nshow\nwait 4\nclick OK");
        Assert.DoesNotContain("No more moves!", run.Screens[6]);
        Assert.DoesNotContain("No more moves!", run.Screens[8]);
        Assert.Contains("No more moves!", run.Screens[9]);
        Assert.DoesNotContain("No more moves!", run.Last);
    }

    [Fact]
    public void StrategyHintWithNoMoveLeftShowsTheNotice()
    {
        HostRun run = new HostRun("click No\nclick Strategy\ndrag AD QD\ndrag 10S 3H\ndrag AC QH\ndrag JH 2C\ndrag 9D 4S\ndrag 8C 5S\nclick Hint");
        Assert.DoesNotContain("No more moves!", run.Screens[8]);
        Assert.Contains("No more moves!", run.Last);
        Assert.Contains("Hints: 5", run.Last); // the hint is given back
    }
}
