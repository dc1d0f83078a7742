/*
 * Checks what a fresh launch shows: the intro video and tutorial prompt, the home screen after
 * declining, and how Classic and Strategy lay out all 52 cards.
 */
using System.Linq;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void FirstLaunchAsksForTheTutorialThenNoGoesHome()
    {
        HostRun run = new HostRun("click No");
        Assert.Contains("video: ended", run.Screens[0]);
        Assert.Contains("LoadingImage", run.Log); // LOADING showed its image, which went when its animation ended
        // Screens[0] is the output before any command, so it shows the state at launch.
        Assert.Equal("TUTORIAL_PROMPT", HostRun.State(run.Screens[0]));
        Assert.Equal("HOME", HostRun.State(run.Last));
        Assert.Contains("[Panel-Home Screen]", run.Last);
    }

    [Fact]
    public void ClassicDealsSevenRowsWithTheRestInTheStock()
    {
        HostRun run = new HostRun("click No\nclick Classic");
        string screen = run.Last;
        Assert.Equal("GAME", HostRun.State(screen));
        for (int row = 1; row <= 7; row++)
        {
            string[] cards = HostRun.Row(screen, "row " + row);
            Assert.Equal(row, cards.Length);
            // Only row 7 deals face up; a trailing * marks a covered card.
            Assert.All(cards, c => Assert.Equal(row < 7, c.EndsWith("*")));
        }
        Assert.Equal(24, HostRun.Count(screen, "stock"));
    }

    [Fact]
    public void StrategyDealsEveryCardOnTheTable()
    {
        string screen = new HostRun("click No\nclick Strategy").Last;
        int pyramid = Enumerable.Range(1, 7).Sum(r => HostRun.Row(screen, "row " + r).Length);
        int below = Enumerable.Range(1, 8).Sum(c => HostRun.Row(screen, "column " + c).Length);
        // 28 cards in the pyramid plus 24 in eight columns account for all 52, leaving the stock
        // empty.
        Assert.Equal(28, pyramid);
        Assert.Equal(24, below);
        Assert.Equal(0, HostRun.Count(screen, "stock"));
    }
}
