using System;
using System.Linq;
using Xunit;

/// <summary>Score, autocomplete, the win and the rating on the second win, on seed 167 (Strategy: seed 1).</summary>
public class WinTests
{
    // Two games that win, found for seed 167 ("d" taps the stock). The wrong pair at the start of
    // the first shakes the camera, whose random offsets give the second deal; the first ends with
    // 7D left and 6H drawn, which the autocomplete button clears.
    const string FirstGame = "tap 10C,tap JH,drag 2S JH,drag 2C JC,drag QS AD,d,d,drag 10C 3S,drag 4S 9C,drag 3C 10D,tap KH,"
        + "drag 7C 6D,tap KS,d,drag 8H 5H,d,d,d,d,tap KC,d,d,d,d,d,drag 9D 4H,d,d,d,drag 2D JD,drag QH AH,drag 7H 6S,d,d,d,d,d,d,d,"
        + "drag QD AS,d,tap KD,d,d,drag 6C 7S,d,d,d,drag QC AC,drag 4D 9H,d,d,d,d,d,drag 10H 3H,d,d,d,d,d,d,d,d,d,d,"
        + "click Autocomplete";
    const string SecondGame = "drag 3H 10C,drag 8D 5D,drag QH AH,drag 7D 6D,tap KS,drag 8H 5S,d,drag 9S 4C,drag 10S 3C,d,d,d,"
        + "tap KD,d,drag AC QD,drag 8C 5C,d,d,drag 3D 10D,d,d,tap KC,d,drag 2H JC,d,d,d,d,d,drag QC AS,d,d,d,drag 9C 4H,d,"
        + "drag AD QS,drag 6S 7C,d,d,d,tap KH,d,d,d,d,d,d,d,d,drag 8S 5H,d,d,drag 7S 6H,d,d,d,drag 9H 4D,d,d,d,d,d,d,drag 6C 7H,d,"
        + "drag 4S 9D";

    static readonly HostRun Later = TwoWins("Later"), Yes = TwoWins("Yes", ",wait 10");

    static HostRun TwoWins(string answer, string onPrompt = "")
    {
        string script = "click No,click Classic," + FirstGame + ",wait 5,click New Game," + SecondGame + onPrompt + ",click " + answer + ",wait 5";
        return new HostRun(string.Join("\n", script.Split(',').Select(c => c == "d" ? "tap deck" : c)), null, 167);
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
        string taps = "KC 5C 8S KH 7S 6S JH 2C 7H 6C 9D 4C QH AH AD QC 10D 3S JD 2D 4S 9S 4H 9C 8H 5H 10C 3D AC QD 5D 8D 6D 7D 10S 3H 2S JC KS 9H 4D QS AS 10H 3C";
        HostRun run = new HostRun("click No\nclick Strategy\n" + string.Join("\n", taps.Split(' ').Select(c => "tap " + c)) + "\nclick Autocomplete");
        Assert.Contains("Autocomplete", run.Screens[run.Screens.Length - 3]);
        Assert.Equal("GAME_WIN", HostRun.State(run.Last));
        Assert.Equal(28, HostRun.Count(run.Last, "Moves")); // each pile move counted once: 24 pairs and 4 kings
    }

    [Fact]
    public void PileMovesScoreTenPlusFiveAComboStepAndHintOrUndoCostAPointAndAMove()
    {
        HostRun run = new HostRun("click No\nclick Classic\ndrag QS AD\ndrag JC 2S\nclick Hint\nclick Undo\nwait 3", null, 167);
        int[] scores = run.Screens.Skip(2).Select(s => HostRun.Count(s, "Score")).ToArray();
        int[] moves = run.Screens.Skip(2).Select(s => HostRun.Count(s, "Moves")).ToArray();
        Assert.Equal(new[] { 0, 10, 25, 24, 8, 8 }, scores); // the undo also takes back the pair's 15
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 4 }, moves);
        Assert.Equal(0, HostRun.Time(run.Screens[2])); // the clock starts when the deal ends
        Assert.True(HostRun.Time(run.Last) >= 3);
    }
}
