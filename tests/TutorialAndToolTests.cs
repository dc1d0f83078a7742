/*
 * Plays the tutorial and the developer tools as scripted HostRun launches, checking each screen by
 * its index. The main test walks every tutorial step, then plays the deal out to the tutorial win,
 * and finally launches again with the same data to check the tutorial is marked done. Another test
 * taps the deck during the free step, and the last one triggers keys, menus and buttons and
 * inspects the log.
 */
using System.Linq;
using Xunit;

public class TutorialAndToolTests
{
    /// <summary>
    /// Each tutorial step's action in order. It ends with a newline so further commands can be
    /// appended.
    /// </summary>
    const string Tutorial = "click Yes\ntap KD\ntap deck\nclick Close\ntap 3H\ntap 10C\ntap KD\ndrag 4D 9D\ntap deck\ndrag QC AS\nclick OK\n";

    [Fact]
    public void TutorialRunsItsStepsThenFreePlayToItsWinAndIsDoneForTheNextLaunch()
    {
        string data = HostRun.NewDataPath();
        // Counting from the start screen: [1] Yes, [11] OK, [12]–[16] the five deck taps,
        // [17]–[29] the pairs and kings ending in tap KC, [30] where Flying Card, [31] Play.
        HostRun run = new HostRun(Tutorial + string.Concat(Enumerable.Repeat("tap deck\n", 5)) +
            "drag 5C 8H\ndrag QD AD\ndrag 10D 3S\ndrag QS AH\ndrag 3C 10H\ndrag 6S 7C\ndrag 5S 8C\ndrag 7D 6H\ntap KS\ndrag 9S 4S\ntap KH\ndrag JD 2C\ntap KC\nwhere Flying Card\nclick Play", data);
        string[] s = run.Screens;
        // Row gives the row's "index:card" entries; row 7 holds indices 21 to 27.
        Assert.Equal("21:4D 22:3H 23:KD 24:10C 25:QC 26:8H 27:9D", string.Join(" ", HostRun.Row(s[1], "row 7")));
        Assert.Contains("[Tutorial-Match-2-Cards]", s[1]);
        Assert.Contains("arrows: 3H, 10C", s[1]);
        Assert.Equal(0, HostRun.Count(s[2], "pile"));   // the king is locked in this step
        Assert.Equal(2, HostRun.Count(s[3], "stock"));  // and the stock shut
        Assert.DoesNotContain("Tutorial-Match", s[4]);  // Close hides the overlay, the arrows stay
        Assert.Contains("arrows: 3H, 10C", s[4]);
        Assert.Contains("arrows: KD", s[6]);
        Assert.Contains("TutorialUIManager: TUTORIAL_IDLE", s[7]);
        Assert.Contains("buttons: Hint", s[7]);
        Assert.Contains("arrows: deck", s[8]);
        Assert.Contains("arrows: QC, drawn AS", s[9]);
        Assert.Contains("[Tutorial-Finish-Game]", s[10]);
        Assert.Contains("TutorialUIManager: END_TUTORIAL", s[11]);
        Assert.Equal("GAME_TUTORIAL", HostRun.State(s[16])); // four refreshes and no loss
        Assert.Equal("GAME_WIN_TUTORIAL", HostRun.State(s[29]));
        Assert.Contains("[Panel-Game Win Tutorial]", s[29]);
        Assert.Contains("achievement: Solitaire Savvy 100%", s[29]);
        Assert.Contains("Flying Card: at 0,0 scale 1.00 last Landed", s[30]); // its flight ran to the end
        Assert.Equal("GAME", HostRun.State(run.Last));
        Assert.Contains("mode: Classic", run.Last);
        Assert.Equal(24, HostRun.Count(run.Last, "stock"));
        Assert.Equal("HOME", HostRun.State(new HostRun("", data).Last));
    }

    [Fact]
    public void DrawInTheFreeStepSkipsToMatchingTheDrawnCard()
    {
        // Tapping the deck in the free step, before matching the king, moves straight to the
        // matching step with the drawn card.
        string screen = new HostRun("click Yes\ntap 3H\ntap 10C\ntap KD\ntap deck").Last;
        Assert.Contains("TutorialUIManager: TUTORIAL_MATCH_CARDS", screen);
        Assert.Contains("arrows: QC, drawn AS", screen);
    }

    [Fact]
    public void DeveloperToolsDoWhatTheirKeysMenusAndButtonsSay()
    {
        HostRun run = new HostRun("key N\nclick OK\nkey N\nclick Close\nkey H\nmenu TestAdHolder Test Video Ad\nmenu TestAdHolder Test Interstitial Ad\n" +
            "menu TestScript AssignMaterial\nmenu TestScript TestAnim\nclick Image 1");
        string[] s = run.Screens;
        Assert.Contains("[OneButtonPrompt(Clone)]", s[1]);
        Assert.Contains("Message: Win 2 classic games today for a reward!", s[1]);
        Assert.Contains("open url: ", s[2]);
        Assert.DoesNotContain("OneButtonPrompt", s[2]);
        Assert.Contains("OneButtonPrompt", s[3]);
        Assert.DoesNotContain("OneButtonPrompt", s[4]);
        Assert.Equal("HOME", HostRun.State(s[5]));
        Assert.Contains("[TestAdHolder] (Video)", s[6]);
        Assert.Contains("[TestAdHolder] (Interstitial)", s[7]);
        Assert.Contains("Card: material Opaque", s[8]);
        Assert.Contains("Shadow: material Fade", s[8]);
        Assert.Contains("state: HOME", s[9]);
        Assert.Contains("Name: Felt Blue", s[10]);
        // "Call in 2" must appear in the log, and before "Call in 3".
        Assert.True(run.Log.IndexOf("Call in 2") >= 0 && run.Log.IndexOf("Call in 2") < run.Log.IndexOf("Call in 3"));
        // (?m) lets ^ match at every line start, so no log line may begin with "Exception:".
        Assert.DoesNotMatch("(?m)^Exception:", run.Log);
    }
}
