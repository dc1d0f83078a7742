using System.Linq;
using Xunit;

/// <summary>Pairing by tap and drag, drawing, refreshing and losing, with their sounds and
/// effects, on the seed 167 Classic deal: row 7 is 10C 2S JH JC QS 10D AD, the stock starts 9C 3S
/// 5H 7S 9S 8D KC.</summary>
public class PlayTests
{
    static readonly HostRun Play = new HostRun(string.Join("\n", "click No", "click Classic",
        "tap 8H", "tap 10C", "tap 10C", "tap QS", "tap AD", "tap 10C", "tap JH", "tap 2S", "tap JC",
        "drag 10D JH", "drag 10D deck", "tap deck", "tap deck", "drag 10C 3S",
        "tap deck", "tap deck", "tap deck", "tap deck", "tap deck", "tap KC"), null, 167);

    static string[] Row7(int command) { return HostRun.Row(Play.Screens[command], "row 7"); }

    [Fact]
    public void TapsPairThirteensAndKingsAloneAndAWrongPairShakesThenClears()
    {
        Assert.Contains("sound: tapBlockCardSound", Play.Screens[3]); // a covered card only sounds
        Assert.DoesNotContain(Row7(3), c => c.EndsWith("+"));
        Assert.Contains("21:10C+", Row7(4));
        Assert.Contains("21:10C", Row7(5)); // a second tap deselects
        Assert.Equal(new[] { "21:10C", "22:2S", "23:JH", "24:JC", "26:10D" }, Row7(7));
        Assert.Equal(2, HostRun.Count(Play.Screens[7], "pile"));
        Assert.Contains("camera: shook, back in place", Play.Screens[9]); // 10 + J: the wrong pair shakes
        Assert.Equal(new[] { "21:10C", "22:2S", "23:JH", "24:JC", "26:10D" }, Row7(9)); // and its selection clears
        Assert.Contains("18:8H", HostRun.Row(Play.Screens[11], "row 6")); // uncovered by 2S and JC
        Assert.Equal(20, HostRun.Count(Play.Screens[11], "Score")); // the wrong pair ended the combo
        Assert.Contains("stock: 17  drawn: 8D (5)  pile: 7", Play.Screens[22]); // the drawn king went alone
    }

    [Fact]
    public void DragsPairOnAPartnerAndReturnFromAWrongCardOrFromNothing()
    {
        foreach (int drag in new[] { 12, 13 })
        {
            Assert.Contains("camera: shook, back in place", Play.Screens[drag]);
            Assert.Equal(new[] { "21:10C", "23:JH", "26:10D" }, Row7(drag)); // 10D back in its slot
        }
        Assert.Contains("stock: 22  drawn: 3S (2)  pile: 4", Play.Screens[15]);
        Assert.Contains("stock: 22  drawn: 9C (1)  pile: 6", Play.Screens[16]); // 10C and the drawn 3S
        Assert.Equal(new[] { "23:JH", "26:10D" }, Row7(16));
    }

    [Fact]
    public void DrawTurnsTheNextStockCardOntoTheDrawnPile()
    {
        Assert.Contains("stock: 24  drawn: - (0)", Play.Screens[13]);
        Assert.Contains("stock: 23  drawn: 9C (1)", Play.Screens[14]);
    }

    [Fact]
    public void CuesAndParticlesPlayOnMoves()
    {
        string pair = Play.Screens[7];
        foreach (string cue in new[] { "validMoveSound", "cardMatchSound", "landingOnPileSound" })
            Assert.Contains("sound: " + cue, pair);
        Assert.Contains("SpadeParticle, DiamondParticle2", pair); // QS and AD on their way to the pile
        Assert.Contains("sound: invalidMoveSound", Play.Screens[9]);
        Assert.Contains("PileParticle", Play.Screens[22]); // a king lands on the pile
    }

    [Fact]
    public void MenuOverlayStopsTimeAndHomeEndsTheGameAndRestartDealsAnew()
    {
        HostRun run = new HostRun("click No\nclick Classic\ndrag QS AD\nclick Menu\nwait 3\nclick Close\nwait 2\nclick Menu\nclick Restart\nclick Menu\nclick Home", null, 167);
        string[] s = run.Screens;
        Assert.Equal("HOME_OVERLAY", HostRun.State(s[4]));
        Assert.Contains("[Panel-Home Menu Overlay]", s[4]);
        Assert.DoesNotContain("Tip:", s[4]); // the game screen's tip shows in GAME only
        Assert.True(s.Select(t => System.Text.RegularExpressions.Regex.Match(t, "transition: (\\S+)").Value).Distinct().Count() > 1); // a random image each state
        Assert.Contains("Tip:", s[6]);
        Assert.Equal(HostRun.Time(s[4]), HostRun.Time(s[5])); // no time passes under the overlay
        Assert.Equal("GAME", HostRun.State(s[6]));
        Assert.True(HostRun.Time(s[7]) >= HostRun.Time(s[6]) + 2);
        Assert.Equal("GAME", HostRun.State(s[9]));
        Assert.Contains("stock: 24  drawn: - (0)  pile: 0", s[9]); // a new deal
        Assert.Equal(7, HostRun.Row(s[9], "row 7").Length);
        Assert.NotEqual(HostRun.Row(s[2], "row 7"), HostRun.Row(s[9], "row 7"));
        Assert.Equal(0, HostRun.Count(s[9], "Score"));
        Assert.Equal("HOME", HostRun.State(run.Last));
        Assert.DoesNotContain("table:", run.Last);
    }

    [Fact]
    public void ButtonSheenSlidesAcrossThenReturnsToItsStart()
    {
        string[] s = new HostRun("click No" + string.Concat(Enumerable.Repeat("\nwait 0.2\nwhere Sheen", 18))).Screens;
        int[] x = s.Where(t => t.Contains("Sheen: at")).Select(t => int.Parse(System.Text.RegularExpressions.Regex.Match(t, @"at (-?\d+),").Groups[1].Value)).ToArray();
        int firstMove = System.Array.FindIndex(x, v => v < 0);
        Assert.True(firstMove > 0);                    // it rests, then slides left
        Assert.Contains(0, x.Skip(firstMove));         // and snaps back to its start
        Assert.All(x, v => Assert.InRange(v, -165, 0)); // never past its cutoff
    }

    [Fact]
    public void AfterThreeRefreshesTheNextTapOnTheEmptyStockLoses()
    {
        // 24 draws empty the stock; each refresh turns the drawn pile back and draws its first
        // card again, so 23 more draws empty it once more.
        string refreshes = string.Concat(Enumerable.Repeat("\ntap deck" + string.Concat(Enumerable.Repeat("\ntap deck", 23)), 3));
        HostRun run = new HostRun("click No\nclick Classic" + string.Concat(Enumerable.Repeat("\ntap deck", 24)) + refreshes + "\ntap deck", null, 167);
        Assert.Contains("stock: 0  drawn: JS (24)", run.Screens[26]);
        Assert.Contains("stock: 23  drawn: 9C (1)", run.Screens[27]); // the first refresh
        Assert.Equal("GAME", HostRun.State(run.Screens[run.Screens.Length - 2]));
        Assert.Equal("GAME_LOSE", HostRun.State(run.Last));
        Assert.Contains("[Panel-Game Lose]", run.Last);
    }
}
