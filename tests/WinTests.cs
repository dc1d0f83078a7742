using System;
using System.Linq;
using Xunit;

/// <summary>Score, autocomplete, the win and the rating on the second win, on seed 1.</summary>
public class WinTests
{
    // Two games that win, found for seed 1 ("d" taps the stock). The wrong pair at the start of
    // the first shakes the camera, whose random offsets give the second deal; the first ends with
    // 7D left and 6C drawn, which the autocomplete button clears.
    const string FirstGame = "tap 10S,tap JH,drag AD QD,drag JH 2C,d,d,drag 10S 3C,drag 9D 4S,d,d,drag AC QC,d,d,d,d,tap KC,d,d,d,"
        + "drag 8C 5D,d,d,drag 6S 7H,tap KS,drag 9H 4H,drag QS AH,d,d,d,d,d,d,d,drag JS 2H,d,drag 5C 8H,d,d,d,d,d,d,drag JD 2D,"
        + "drag 10C 3D,tap KH,drag 4C 9S,d,d,d,drag 5H 8D,d,drag 9C 4D,d,drag 2S JC,tap KD,d,drag AS QH,d,d,d,d,click Autocomplete";
    const string SecondGame = "drag 7H 6H,d,d,drag 10S 3D,drag AS QC,d,d,d,drag AD QS,d,d,drag 7D 6D,tap KS,d,d,d,d,drag 10C 3H,d,"
        + "drag JS 2H,drag 2D JH,drag 3S 10D,d,drag 4S 9S,d,drag 8C 5S,d,d,d,drag 4C 9C,d,drag 7S 6C,drag 3C 10H,d,d,d,tap KC,d,tap KD,"
        + "d,d,d,d,d,d,drag 9H 4D,drag 6S 7C,drag 2C JC,d,d,d,drag 5D 8H,d,d,drag 5C 8S,d,d,d,drag JD 2S,tap KH";

    static readonly HostRun Later = TwoWins("Later"), Yes = TwoWins("Yes", ",wait 10");

    static HostRun TwoWins(string answer, string onPrompt = "")
    {
        string script = "click No,click Classic," + FirstGame + ",wait 5,click New Game," + SecondGame + onPrompt + ",click " + answer + ",wait 5";
        return new HostRun(string.Join("\n", script.Split(',').Select(c => c == "d" ? "tap deck" : c)));
    }

    static int Win(HostRun run) { return Array.FindIndex(run.Screens, s => HostRun.State(s) == "GAME_WIN"); }

    [Fact]
    public void AutocompleteButtonAppearsWhenTheRestCanBeClearedAndWins()
    {
        int win = Win(Later);
        Assert.DoesNotContain("Autocomplete", Later.Screens[win - 2]);
        Assert.Contains("buttons: Undo (disabled), Hint (disabled), Autocomplete, Menu", Later.Screens[win - 1]);
        Assert.Contains("row 1: 0:7D", Later.Screens[win - 1]);
        Assert.All(Enumerable.Range(1, 7), r => Assert.Empty(HostRun.Row(Later.Screens[win], "row " + r)));
    }

    [Fact]
    public void WinCountsTheScoreThenAddsTheMoveAndTimeBonuses()
    {
        int win = Win(Later);
        string panel = Later.Screens[win + 1]; // 5 s later, the counting is done
        Assert.Contains("sound: WinSoundSequence1", Later.Screens[win]);
        Assert.Contains("sound: WinSoundSequence2", Later.Screens[win] + panel);
        int moves = HostRun.Count(panel, "Moves"), time = HostRun.Time(panel);
        Assert.Equal(100 - moves, HostRun.Count(panel, "Move Bonus"));
        Assert.Equal(300 - time, HostRun.Count(panel, "Time Bonus"));
        int lastPair = 10; // the combo ended with the two draws before it
        Assert.Equal(HostRun.Count(Later.Screens[win - 1], "Score") + lastPair + 100 - moves + 300 - time, HostRun.Count(panel, "Score"));
    }

    [Theory]
    [InlineData("Yes")]
    [InlineData("Later")]
    public void SecondWinAsksForARatingAndEachAnswerShowsTheWin(string answer)
    {
        HostRun run = answer == "Later" ? Later : Yes;
        string rating = run.Screens[run.Screens.Length - 3];
        Assert.Equal("GAME_RATING", HostRun.State(rating));
        Assert.Contains("buttons: Yes, No, Later", rating);
        Assert.Equal("GAME_WIN", HostRun.State(run.Last));
        Assert.Equal(answer == "Yes", run.Screens[run.Screens.Length - 2].Contains("open url: market://"));
    }

    [Fact]
    public void TimeStopsWhileTheRatingPromptWaits()
    {
        Assert.Equal(HostRun.Time(Later.Last), HostRun.Time(Yes.Last)); // Yes waited 10 s on the prompt
    }

    [Fact]
    public void OnePressAutocompletesOnceAfterAnotherPairWhileTheButtonShows()
    {
        // Seed 1 Strategy: the button shows after the 23rd pile move; one more pair, then one press.
        string taps = "AD QD 10S 3H JH 2C 9D 4S 8C 5S AH QH 8D 5D KC 3S 10H 6S 7C KS AC QS 9H 4H 6D 7S 3C 10D JS 2D 5C 8H JD 2H 10C 3D KH 2S JC 4C 9S 9C 4D AS QC";
        HostRun run = new HostRun("click No\nclick Strategy\n" + string.Join("\n", taps.Split(' ').Select(c => "tap " + c)) + "\nclick Autocomplete");
        Assert.Contains("Autocomplete", run.Screens[run.Screens.Length - 3]);
        Assert.Equal("GAME_WIN", HostRun.State(run.Last));
        Assert.Equal(28, HostRun.Count(run.Last, "Moves")); // each pile move counted once: 24 pairs and 4 kings
    }

    [Fact]
    public void PileMovesScoreTenPlusFiveAComboStepAndHintOrUndoCostAPointAndAMove()
    {
        HostRun run = new HostRun("click No\nclick Classic\ndrag AD QD\ndrag JH 2C\nclick Hint\nclick Undo\nwait 3");
        int[] scores = run.Screens.Skip(2).Select(s => HostRun.Count(s, "Score")).ToArray();
        int[] moves = run.Screens.Skip(2).Select(s => HostRun.Count(s, "Moves")).ToArray();
        Assert.Equal(new[] { 0, 10, 25, 24, 8, 8 }, scores); // the undo also takes back the pair's 15
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 4 }, moves);
        Assert.Equal(0, HostRun.Time(run.Screens[2])); // the clock starts when the deal ends
        Assert.True(HostRun.Time(run.Last) >= 3);
    }
}
