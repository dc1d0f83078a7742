/*
 * Checks that pausing writes Pyramid_Solitaire_Data.json and that the next launch on that folder
 * resumes the game with its table, stats and undo history. A later loss deletes the save, and a
 * truncated save is discarded at launch.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>J14: pausing in a game writes the save; the next launch on that folder resumes it.</summary>
public class ResumeTests
{
    /// <summary>
    /// Singleline lets .*? cross lines, so the match runs from the table line to the end of the
    /// first stock line.
    /// </summary>
    static string Table(string screen) { return Regex.Match(screen, @"^table:.*?^stock: [^\n]*", RegexOptions.Multiline | RegexOptions.Singleline).Value; }
    static string Stat(string screen, string name) { return Regex.Match(screen, "^  " + name + ": (.*)$", RegexOptions.Multiline).Groups[1].Value; }

    [Fact]
    public void ClassicResumesTableStatsAndUndoHistoryAndALossDeletesTheSave()
    {
        string data = HostRun.NewDataPath(), save = Path.Combine(data, "Pyramid_Solitaire_Data.json");
        // With seed 167, QS and AD pair off, two draws follow, and the Undo takes back the second
        // draw.
        string saved = new HostRun("click No\nclick Classic\ntap QS\ntap AD\ntap deck\ntap deck\nclick Hint\nclick Undo\npause", data, 167).Last;
        Assert.True(File.Exists(save));

        // The seed is left at 1 because the save, not the seed, decides the resumed table. The 100
        // stock taps run the stock and its refreshes out to a loss.
        HostRun run = new HostRun("click Undo\nclick Undo\npause\n" + string.Concat(Enumerable.Repeat("tap deck\n", 100)), data);
        string resumed = run.Screens[0];
        Assert.Contains("state: GAME  mode: Classic", resumed);
        Assert.Contains("stock: 23  drawn: 9C (1)  pile: 2", resumed);
        Assert.Equal(Table(saved), Table(resumed));
        foreach (string stat in new[] { "Score", "Moves", "Undos", "Hints" })
            Assert.Equal(Stat(saved, stat), Stat(resumed, stat));
        // Time may grow while resuming, so it only has to be no earlier, compared as text.
        Assert.True(string.CompareOrdinal(Stat(resumed, "Time"), Stat(saved, "Time")) >= 0);

        string undone = run.Screens[2]; // the saved draw and pair are taken back
        Assert.Contains("25:QS", undone);
        Assert.Contains("27:AD", undone);
        Assert.Contains("stock: 24  drawn: - (0)  pile: 0", undone);
        Assert.Equal("GAME_LOSE", HostRun.State(run.Last));
        Assert.False(File.Exists(save));

        string fresh = HostRun.NewDataPath(), damaged = Path.Combine(fresh, "Pyramid_Solitaire_Data.json");
        File.WriteAllText(damaged, "{\"GameMode\":0,\"cardGameData\":{\"Score"); // cut short while writing
        // The truncated JSON makes the launch start as a first run does.
        Assert.Equal("HOME", HostRun.State(new HostRun("click No", fresh).Last)); // starts as with no save
        Assert.False(File.Exists(damaged));
    }

    [Fact]
    public void StrategyResumesInStrategyMode()
    {
        string data = HostRun.NewDataPath();
        string saved = new HostRun("click No\nclick Strategy\ntap KH\npause", data, 3).Last;
        // The lone king goes to the pile, giving pile 1. With an empty script, Screens[0] alone
        // shows the resumed game.
        string resumed = new HostRun("", data, 3).Screens[0];
        Assert.Contains("state: GAME  mode: Strategy", resumed);
        Assert.Contains("pile: 1", resumed);
        Assert.Equal(Table(saved), Table(resumed));
    }
}
