/*
 * Drives the host through settings, screen rotation and device tilt, and reads positions back from
 * what `where` prints. The settings test makes two launches on one data folder, so choices made in
 * the first must still hold in the second. The other tests use seed 167 and compare screens before
 * and after a rotate or a tilt. Screens[k] is the output after the k-th command, and Screens[0] is
 * the launch.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>J16 settings, J17 rotation and J18 tilt, through the host and its `where` command.</summary>
public class DeviceSettingsTests
{
    /// <summary>The screen x of what a `where` printed.</summary>
    static int X(string screen) { return int.Parse(Regex.Match(screen, @": (\d+),").Groups[1].Value); }
    /// <summary>
    /// Captures the printed "x,y" pair, so two screens can be compared on both coordinates at once.
    /// </summary>
    static string At(string screen) { return Regex.Match(screen, @": (\d+,\d+)").Groups[1].Value; }
    static double[] Parts(string screen)
    {
        // Invariant culture reads the printed decimal point whatever the machine's locale. Values
        // come back in the order they are printed.
        return Regex.Matches(screen, @"(?:LargeSuit|SmallSuit|Number) (-?[\d.]+)").Select(m => double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
    }

    [Fact]
    public void SettingsSwapHandsSilenceNotifyAndSurviveARestart()
    {
        string data = HostRun.NewDataPath();
        // Commands 1 to 4 toggle notifications from the home settings. From command 8 on, settings
        // are opened from the in-game menu, which is why closing them at 14 lands in HOME_OVERLAY.
        string[] s = new HostRun("click No\nclick Settings\nclick Notifications\nclick Close\nclick Classic\nwhere deck\nwhere drawn\nclick Menu\nclick Settings\n" +
            "click Right Hand\nclick Sound\nclick Notifications\nclick Restore\nclick Close\nwhere deck\nwhere drawn\nclick Close\ntap deck\npause", data).Screens;
        Assert.Contains("notification: all cancelled", s[3]);
        Assert.Equal("HOME", HostRun.State(s[4]));
        Assert.DoesNotContain("[Panel-Settings]", s[4]);
        Assert.True(X(s[7]) < X(s[6])); // right hand: the drawn card left of the stock, on the right
        Assert.Contains("notification: scheduled", s[12]);
        // Restore fails because HostRun points the server at a closed port by default.
        Assert.Contains("Message: Please Enable Internet Connection!", s[13]);
        Assert.Equal("HOME_OVERLAY", HostRun.State(s[14]));
        Assert.DoesNotContain("[Panel-Settings]", s[14]);
        Assert.True(X(s[6]) > 540 && X(s[15]) < 540); // left hand: the stock goes to the left
        Assert.True(X(s[16]) > X(s[15]));
        // Sound was switched off at command 11, so the draw at 18 prints no sound line.
        Assert.DoesNotContain("sound:", s[17] + s[18]);
        Assert.Contains("stock: 23", s[18]);

        // The second launch uses the same folder. Its stock x must match the left-hand stock of
        // the first run, and its settings panel at index 3 must show the saved toggles.
        string[] again = new HostRun("where deck\nclick Menu\nclick Settings", data).Screens;
        Assert.Equal(X(s[15]), X(again[1]));
        Assert.Contains("Right Hand [off], Sound [off], Notifications [on]", again[3]);
    }

    [Fact]
    public void RotationRelaysTheTableArrowsAndUi()
    {
        string[] s = new HostRun("click No\nclick Classic\nclick Hint\nwhere QS\nwhere deck\nwhere arrows\nrotate landscape\nwhere QS\nwhere deck\nwhere arrows\n" +
            "where Panel-Game Screen\nrotate portrait\nwhere QS\nwhere deck\nwhere Panel-Game Screen\nclick Menu\nclick Home\nclick Settings\n" +
            "rotate landscape\nwhere Panel-Settings\nrotate portrait\nwhere Panel-Settings", null, 167).Screens;
        // Indexes 4 and 5 are QS and the stock in portrait. Indexes 8 and 9 are the same after
        // turning to landscape, and 13 and 14 after turning back.
        Assert.NotEqual(At(s[4]), At(s[8]));
        Assert.NotEqual(At(s[5]), At(s[9]));
        Assert.Contains(X(s[8]) + ",", s[10]); // an arrow still under QS
        Assert.DoesNotContain(X(s[4]) + ",", s[10]);
        Assert.Contains("last LandscapeLayout", s[11]);
        Assert.Equal(At(s[4]), At(s[13]));
        Assert.Equal(At(s[5]), At(s[14]));
        Assert.Contains("last PortraitLayout", s[15]);
        // Index 20 is the settings panel in landscape, and index 22 is the same panel in portrait.
        Assert.Contains("scale 0.75", s[20]);
        Assert.Contains("scale 1.00", s[22]);
    }

    [Fact]
    public void TiltMovesEdgeCardPartsUpToTheirCapsAndLevelReturnsThem()
    {
        string[] s = new HostRun("click No\nclick Classic\ntilt 2\nwait 5\nwhere AD\ntilt 0\nwait 10\nwhere AD", null, 167).Screens;
        // After five seconds of tilt each part has stopped at its own cap, so the printed values
        // match exactly.
        Assert.Equal(new[] { -0.01, -0.005, -0.007 }, Parts(s[5]));
        Assert.All(Parts(s[8]), x => Assert.True(Math.Abs(x) < 0.0001));
    }
}
