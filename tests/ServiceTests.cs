using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json;
using System.Threading;
using Xunit;

/// <summary>The server stand-in (stubs/Server) on a local port with its own client vars
/// ("name=value" fields of the android block) and installs file; stopped on Dispose.</summary>
sealed class ServerStandIn : IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor body, so both temp files already exist when
    /// Write fills Vars at construction. The server is pointed at Installs, and a test reads one
    /// line back for each reported install.
    /// </summary>
    public readonly string Url, Vars = Path.GetTempFileName(), Installs = Path.GetTempFileName();
    /// <summary>
    /// The child server process; Dispose kills it and waits for it to exit.
    /// </summary>
    readonly Process process;

    /// <summary>
    /// A null url picks a free local port. The vars are written before the process starts, so the
    /// server's first answer already carries them.
    /// </summary>
    public ServerStandIn(string url, params string[] vars)
    {
        Url = url ?? FreeUrl();
        Write(vars);
        string dll = Path.Combine(AppContext.BaseDirectory, "Server.dll");
        // The paths are quoted so temp paths with spaces stay single arguments. Standard output is
        // redirected only so the startup line can be watched below.
        process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Url} --ClientVarsFile \"{Vars}\" --InstallsFile \"{Installs}\"") { RedirectStandardOutput = true });
        ManualResetEventSlim ready = new ManualResetEventSlim();
        // The handler is attached before BeginOutputReadLine, so no early line can be missed. "Now
        // listening" is the line ASP.NET Core prints once it accepts requests.
        process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("Now listening")) ready.Set(); };
        process.BeginOutputReadLine();
        // Waits up to 60 s; if the line never comes, the test fails here rather than with
        // connection errors later.
        Assert.True(ready.Wait(60000), "server stand-in did not start");
    }

    public void Write(params string[] vars)
    {
        // Split with a limit of 2 keeps any later '=' inside the value; for example "TotalHints=3"
        // becomes key TotalHints, value "3". A repeated name makes ToDictionary throw, and no vars
        // give an empty android object.
        var android = vars.Select(v => v.Split('=', 2)).ToDictionary(p => p[0], p => p[1]);
        // Produces {"status":"success","clientVars":{"clientVariables":{"android":{...}}}}, where
        // the property name android comes from the local variable. Tests call this again mid-test
        // and expect later launches to see the new values.
        File.WriteAllText(Vars, JsonSerializer.Serialize(new { status = "success", clientVars = new { clientVariables = new { android } } }));
    }

    public static string FreeUrl()
    {
        // Binding port 0 lets the OS choose a free port; it is read back and the listener
        // released, so the URL can be handed to a server started later.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return url;
    }

    public void Dispose()
    {
        // WaitForExit after Kill makes sure the child has gone before Dispose returns.
        process.Kill();
        process.WaitForExit();
    }
}

/// <summary>The host in this process, in a load context of its own, so the game's statics start
/// fresh and stay apart from other tests, and a test's own calls reach the stand-ins. Server
/// requests and the reachability probe go to the given address.</summary>
sealed class InProcessGame : AssemblyLoadContext, IDisposable
{
    /// <summary>
    /// dynamic because GameHost lives in the assembly this context loads, so its Start, Execute and
    /// Quit are bound at run time.
    /// </summary>
    readonly dynamic host;
    /// <summary>
    /// Collects everything the game writes to Console; Printed drains it after each call. console
    /// and proxy keep the originals so that Dispose can put them back.
    /// </summary>
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly IWebProxy proxy = WebRequest.DefaultWebProxy;

    /// <summary>
    /// base(true) makes the context collectible so that Unload in Dispose can release it. The
    /// environment variable and the default proxy are set before the host assembly is loaded and
    /// the game is created.
    /// </summary>
    public InProcessGame(string server, string data = null) : base(true)
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server);
        WebRequest.DefaultWebProxy = new WebProxy(server);
        Console.SetOut(output);
        // Resolution goes through the Load override below, so Host and its dependencies get this
        // context's own copies and their statics start empty.
        Assembly h = LoadFromAssemblyName(new AssemblyName("Host"));
        // Calls HostOptions.Parse as a command line would: a data directory (a fresh one when data
        // is null) and seed 1.
        object options = h.GetType("HostOptions").GetMethod("Parse").Invoke(null, new object[] { new[] { "--data", data ?? HostRun.NewDataPath(), "--seed", "1" } });
        host = Activator.CreateInstance(h.GetType("GameHost"), options);
    }

    protected override Assembly Load(AssemblyName name)
    {
        // Only assemblies found beside the tests are loaded here. Returning null falls back to the
        // default context, so framework assemblies stay shared.
        string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
        return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
    }

    public dynamic Call(string assembly, string type, string method, params object[] args)
    {
        // Invokes a static method on this context's copy of the type, so a hook such as
        // AnswerPaidForTest changes the same statics the running game uses. The method is looked
        // up by name alone.
        return LoadFromAssemblyName(new AssemblyName(assembly)).GetType(type).GetMethod(method).Invoke(null, args);
    }

    /// <summary>
    /// Returns the output printed during start-up followed by the first screen.
    /// </summary>
    public string Start() { return Printed(host.Start()); }

    /// <summary>Runs the commands; returns what the game printed since the last call, then the last screen.</summary>
    public string Run(params string[] lines)
    {
        string screen = "";
        // Only the last command's screen is kept. The text printed by every command is still
        // captured in output, and no lines give just the printed text.
        foreach (string line in lines) screen = host.Execute(line);
        return Printed(screen);
    }

    string Printed(string screen)
    {
        string printed = output.ToString();
        // Clearing the builder makes the next call return only text printed after this one.
        output.GetStringBuilder().Clear();
        return printed + screen;
    }

    public void Dispose()
    {
        // Quit runs while Console is still redirected, so its output stays out of the test runner.
        // The restores follow in reverse order of setup.
        host.Quit();
        Console.SetOut(console);
        WebRequest.DefaultWebProxy = proxy;
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        Unload();
    }
}

/// <summary>J20-J26 through the host in a child process, with the server stand-in where a job needs it.</summary>
public class ServiceJobTests
{
    /// <summary>
    /// 130 deck taps; the tests expect this to end the deal in a loss. The field is internal so the
    /// in-process tests reuse it.
    /// </summary>
    internal static readonly string[] Lose = Enumerable.Repeat("tap deck", 130).ToArray();
    /// <summary>
    /// The same taps as one script, with a trailing newline so further commands can follow
    /// directly.
    /// </summary>
    static readonly string LoseScript = string.Join("\n", Lose) + "\n";
    /// <summary>
    /// Promotion vars; the client-vars test expects them to make a Get App panel naming Other.
    /// </summary>
    static readonly string[] Promo = { "xpStartDate=2020-01-01", "xpName=Other", "xpStoreURL=http://store.example/", "xpImageURL=http://img.example/blank.png" };

    /// <summary>
    /// First throws when no screen reaches GAME_LOSE, which fails the test.
    /// </summary>
    static string Loss(HostRun run) { return run.Screens.First(s => HostRun.State(s) == "GAME_LOSE"); }

    [Fact]
    public void RemoveAdsPromptsOfflineAndIsRefusedOnlineWhereRestoreFindsNothing()
    {
        // With no server, the button only prompts and no store call is printed.
        string offline = new HostRun("click No\nclick Remove Ads").Last;
        Assert.Contains("prompt: ", offline);
        Assert.DoesNotContain("store:", offline);
        using ServerStandIn server = new ServerStandIn(null);
        // Screens[0] is the start screen and Screens[k] the screen after the k-th command, so
        // Screens[2] follows "click Remove Ads".
        HostRun run = new HostRun("click No\nclick Remove Ads\nclick Classic", server: server.Url);
        Assert.Contains("store: purchase com.zalvovia.pyramid.removeads failed", run.Screens[2]);
        Assert.Contains(", Remove Ads", run.Screens[2]);
        Assert.Contains("ad: banner PHONE_BANNER_AD_UNIT_ID", run.Last);
        string restore = new HostRun("click No\nclick Settings\nclick Restore", server: server.Url).Last;
        Assert.Contains("Message: There were no purchases made on this account", restore);
    }

    [Fact]
    public void AdsShowByTheServerChancesAndVideosRefill()
    {
        using ServerStandIn server = new ServerStandIn(null, "OnNewGameFullScreenAdChance=100", "TotalHints=1", "TotalUndo=1", "GainHintsPerAd=4", "GainUndoPerAd=6");
        // Counting from the start screen: [2] first Classic, [4] resume, [5] rotate, [8] the first
        // Watch after two hints use up the one hint, and [13] the second Watch after two undos use
        // up the one undo. The refills then equal GainHintsPerAd=4 and GainUndoPerAd=6.
        HostRun run = new HostRun("click No\nclick Classic\npause\nresume\nrotate landscape\nclick Hint\nclick Hint\nclick Watch\ntap deck\nclick Undo\ntap deck\nclick Undo\nclick Watch\n"
            + LoseScript + "click Home\nclick Classic", server: server.Url);
        Assert.Contains("ad: banner PHONE_BANNER_AD_UNIT_ID at BottomCenter", run.Screens[2]);
        Assert.DoesNotContain("ad: interstitial", run.Screens[2]);
        Assert.DoesNotContain("ad: interstitial", run.Screens[4]); // a short pause and resume
        Assert.Contains("ad: banner destroyed\nad: banner PHONE_BANNER_AD_UNIT_ID", run.Screens[5]);
        Assert.Contains("Hints: 4", run.Screens[8]);
        Assert.Contains("Undos: 6", run.Screens[13]);
        Assert.Contains("ad: interstitial PHONE_FULLSCREEN_AD_UNIT_ID", Loss(run));
        Assert.Contains("ad: interstitial PHONE_FULLSCREEN_AD_UNIT_ID", run.Last);
    }

    [Fact]
    public void FiveHintsUnlockAndScoresReachTheBoards()
    {
        using ServerStandIn server = new ServerStandIn(null);
        // Screens[7] follows the fifth Hint; [^2] is the ClassicBestScore board and Last is the
        // achievements screen.
        HostRun run = new HostRun("click No\nclick Classic\nclick Hint\nclick Hint\nclick Hint\nclick Hint\nclick Hint\n" + LoseScript
            + "click Home\nclick Best Score\nclick ClassicBestScore\nclick Achievements", server: server.Url);
        Assert.Contains("game services: signed in", run.Screens[0]);
        Assert.Contains("achievement: So many possibilities 100%", run.Screens[7]);
        // The match is "leaderboard: ClassicBestScore reported N\nleaderboard: ClassicBestMoves".
        // Splitting on space and newline gives leaderboard:, ClassicBestScore, reported, N, so
        // element 3 is the score N.
        string score = System.Text.RegularExpressions.Regex.Match(Loss(run), @"leaderboard: ClassicBestScore reported \d+\nleaderboard: ClassicBestMoves").Value;
        Assert.Contains("leaderboard screen: ClassicBestScore best " + score.Split(' ', '\n')[3], run.Screens[^2]);
        Assert.Contains("achievements screen: So many possibilities 100%", run.Last);
    }

    [Fact]
    public void ReminderFollowsTheServerTimingAndTheSetting()
    {
        using ServerStandIn server = new ServerStandIn(null, "SecondsToFireLocalNotification=3600", "LocalNotificationRepeatInterval=Week");
        // Seed 4 picks the last of the five messages.
        HostRun run = new HostRun("click No\nclick Settings\nclick Notifications\nclick Notifications", seed: 4, server: server.Url);
        // Screens[1] is after "click No"; [3] is the first Notifications click, which turns the
        // reminder off, and Last is the second, which turns it back on.
        string at = System.Text.RegularExpressions.Regex.Match(run.Screens[1], "scheduled \"Need to take a break\\? Play Pyramid Solitaire\" at (.*) every WEEK").Groups[1].Value;
        // Parsed in the current culture; the 55–61 minute window leaves slack around
        // SecondsToFireLocalNotification=3600 for run time and rounding.
        Assert.InRange(DateTime.Parse(at) - DateTime.Now, TimeSpan.FromMinutes(55), TimeSpan.FromMinutes(61));
        Assert.Contains("notification: all cancelled", run.Screens[3]);
        Assert.DoesNotContain("scheduled", run.Screens[3]);
        Assert.Contains("notification: scheduled", run.Last);
    }

    [Fact]
    public void ClientVarsDriveTheGameAndTheHomePrompts()
    {
        // One data directory is shared by the launches below, so saved counters and shown prompts
        // carry between them.
        string data = HostRun.NewDataPath();
        using ServerStandIn server = new ServerStandIn(null, Promo.Concat(new[] { "TotalHints=3", "TotalUndo=2", "messageOfTheDay=Hi", "motdTimestamp=1",
            "motdImage=http://img.example/blank.png", "motdURL=http://news.example/" }).ToArray());
        // Screens[1] is the home screen with the promotion and message of the day; [2] follows
        // Open; Last shows counters from TotalUndo=2 and TotalHints=3.
        HostRun first = new HostRun("click No\nclick Open\nclick Classic", data, server: server.Url);
        Assert.Contains("Get App\n  Promo Image: image 64x32\n  App Name: Other\n[MotDPrompt(Clone)]\n  buttons: OK, Open, Close\n  Message: Hi\n  Image: image 64x32", first.Screens[1]); // the stand-in's blank PNG
        Assert.Contains("open url: http://news.example/", first.Screens[2]);
        Assert.Contains("Undos: 2\n  Hints: 3", first.Last);

        server.Write(Promo.Concat(new[] { "clientVersionSuggested=99.0", "versionSuggestedMessage=Please update", "motdTimestamp=1", "messageOfTheDay=Hi" }).ToArray());
        Assert.Contains("[UpdatePrompt(Clone)]\n  buttons: OK, Open, Close\n  Message: Please update", new HostRun("click No", data, server: server.Url).Last);
        // The same vars on the next launch with this data show no prompt at all.
        Assert.DoesNotContain("Prompt(Clone)", new HostRun("click No", data, server: server.Url).Last);
        // Offline with the same data, the saved counters stay and no promotion appears. A fresh
        // directory offline gets 10 undos and 5 hints.
        string offline = new HostRun("click No\nclick Classic", data).Last;
        Assert.Contains("Undos: 2\n  Hints: 3", offline);
        Assert.DoesNotContain("Get App", offline);
        Assert.Contains("Undos: 10\n  Hints: 5", new HostRun("click No\nclick Classic").Last);

        server.Write("clientVersionRequired=99.0", "versionRequiredMessage=Update required");
        // A required version offers only OK, and pressing it opens a store URL.
        HostRun required = new HostRun("click No\nclick OK", data, server: server.Url);
        Assert.Contains("[UpdateNoXPrompt(Clone)]\n  buttons: OK\n  Message: Update required", required.Screens[1]);
        Assert.Contains("open url: ", required.Last);
        server.Write("clientVersionRequired=1.25", "versionRequiredMessage=Update required");
        Assert.DoesNotContain("UpdateNoXPrompt", new HostRun("click No", server: server.Url).Last); // older than 2.4
        // A reply whose status is not success leaves a fresh data directory at 10 undos and 5
        // hints.
        File.WriteAllText(server.Vars, "{\"status\":\"error\"}");
        Assert.Contains("Undos: 10\n  Hints: 5", new HostRun("click No\nclick Classic", server: server.Url).Last);
    }

    [Fact]
    public void InstallIsReportedOnceAndRetriedAfterAFailure()
    {
        string data = HostRun.NewDataPath();
        // The first launch with this data has no server, so nothing is recorded. The next launch
        // reports the install, and the third must not report it again.
        new HostRun("", data);
        using ServerStandIn server = new ServerStandIn(null);
        new HostRun("", data, server: server.Url);
        new HostRun("", data, server: server.Url);
        Assert.Single(File.ReadAllLines(server.Installs));
    }

    [Fact]
    public void AnalyticsEventsArePrinted()
    {
        // Counting from the start screen: [2] Classic, [6] pause.
        HostRun run = new HostRun("click No\nclick Classic\nclick Hint\ntap deck\nclick Undo\npause\nresume\n" + LoseScript);
        Assert.Contains("analytics: GameLogin login=True", run.Screens[0]);
        Assert.Contains("analytics: Game_Played Count=1\nanalytics: GameStart gameStart=True", run.Screens[2]);
        Assert.Contains("analytics: Game_Open Time=", run.Screens[6]);
        Assert.Contains("analytics: Game_Lose Count=1\nanalytics: GameFinish gameFinish=True", Loss(run));
        Assert.Contains("analytics: Hint_Calls Count=1\nanalytics: Undo_Calls Count=1", Loss(run));
    }
}

/// <summary>Paths that need a test's own call to a stand-in, or a server that starts late: the
/// game runs in this process.</summary>
[Collection("engine")]
public class ServiceInProcessTests
{
    const string Billing = "VoxelBusters.NativePlugins.Billing";
    /// <summary>
    /// "click No", "click Classic", then six hints; the tests expect the rewarded-video panel after
    /// them. Skip(2) reuses just the six hints inside a running game.
    /// </summary>
    static readonly string[] OutOfHints = new[] { "click No", "click Classic" }.Concat(Enumerable.Repeat("click Hint", 6)).ToArray();

    [Fact]
    public void PaidRemoveAdsStopsAdsAndUnlimitsHintsAndUndosForGood()
    {
        // The directory outlives the in-process game, so the child-process run afterwards sees the
        // purchase that was saved.
        string data = HostRun.NewDataPath();
        using (ServerStandIn server = new ServerStandIn(null))
        using (InProcessGame game = new InProcessGame(server.Url, data))
        {
            game.Start();
            Assert.Contains("[RewardedVideoPanel]", game.Run(OutOfHints));
            // Set before the click so the store answers paid for the purchase.
            game.Call("Plugins", Billing, "AnswerPaidForTest", true);
            string bought = game.Run("click Remove Ads");
            Assert.Contains("store: purchase com.zalvovia.pyramid.removeads bought\nad: banner destroyed", bought);
            Assert.DoesNotContain("Hints:", bought);
            Assert.DoesNotContain("Undos:", bought);
            Assert.DoesNotContain("ad: interstitial", game.Run(ServiceJobTests.Lose));
            Assert.DoesNotContain("Remove Ads", game.Run("click Home"));
        }
        // A new launch with the same data still shows no Remove Ads, banner or hint counter.
        HostRun restart = new HostRun("click No\nclick Classic", data);
        Assert.DoesNotContain("Remove Ads", restart.Screens[1]);
        Assert.DoesNotContain("ad: banner", restart.Last);
        Assert.DoesNotContain("Hints:", restart.Last);
    }

    [Fact]
    public void RestoreAnsweredPaidUnlocksToo()
    {
        using ServerStandIn server = new ServerStandIn(null);
        using InProcessGame game = new InProcessGame(server.Url);
        game.Start();
        // Set before Restore so the restore finds a paid purchase.
        game.Call("Plugins", Billing, "AnswerPaidForTest", true);
        Assert.Contains("Message: Your purchase has been restored!", game.Run("click No", "click Settings", "click Restore"));
        string played = game.Run("click Close", "click Classic");
        Assert.DoesNotContain("ad: banner", played);
        Assert.DoesNotContain("Undos:", played);
    }

    [Fact]
    public void ExpiredInterstitialIsReplacedAndAMissingVideoShowsNotReady()
    {
        using ServerStandIn server = new ServerStandIn(null);
        using (InProcessGame game = new InProcessGame(server.Url))
        {
            game.Start();
            game.Run("click No", "click Classic");
            // Expires the loaded interstitial; the loss after it must still show one.
            game.Call("Plugins", "MoPub", "ExpireInterstitial", "PHONE_FULLSCREEN_AD_UNIT_ID");
            Assert.Contains("ad: interstitial PHONE_FULLSCREEN_AD_UNIT_ID", game.Run(ServiceJobTests.Lose));
        }
        using (InProcessGame game = new InProcessGame(server.Url))
        {
            // Called before Start, so even the first video load gets no fill and Watch shows the
            // not-ready panel.
            game.Call("Plugins", "MoPub", "AnswerNoFillForTest", true);
            game.Start();
            game.Run(OutOfHints);
            string watched = game.Run("click Watch");
            Assert.DoesNotContain("ad: rewarded video", watched);
            Assert.Contains("[RewardedVideoNotReadyPanel]\n  buttons: OK", watched);
        }
        using (InProcessGame game = new InProcessGame(server.Url))
        {
            game.Start();
            game.Run(OutOfHints);
            // Set after the first video loaded, so that one plays and only the next load fails.
            game.Call("Plugins", "MoPub", "AnswerNoFillForTest", true);
            Assert.Contains("ad: rewarded video", game.Run("click Watch")); // the next one never loads
            // Drops "click No" and "click Classic" because the game is already in play; six hints
            // use up the refill, then Watch finds no video.
            Assert.Contains("[RewardedVideoNotReadyPanel]\n  buttons: OK", game.Run(OutOfHints.Skip(2).Append("click Watch").ToArray()));
        }
    }

    [Fact]
    public void WinsUnlockPerModeInARowAndWhenFast()
    {
        using InProcessGame game = new InProcessGame("http://127.0.0.1:9");
        // Fetches the current logic through Printer.ActiveLogic in the game's context and calls
        // OnGameWin on it directly instead of playing out a deal. It then runs the given commands
        // plus "wait 1" and returns the printed text.
        Func<string[], string> win = after => { dynamic logic = game.Call("Host", "Printer", "ActiveLogic"); logic.OnGameWin(logic); return game.Run(after.Append("wait 1").ToArray()); };
        game.Start();
        game.Run("click No", "click Classic");
        // The first Classic win; then two more in a row after New Game, and a Strategy win after
        // "wait 100", each checked for its own achievements.
        string first = win(new string[0]);
        Assert.Contains("achievement: Classic Adept 100%\nachievement: Classic Master 10%\nachievement: Pyramid Master 2%\nachievement: Make it seem easy 100%", first);
        Assert.Contains("leaderboard: ClassicBestScore reported", first);
        Assert.Contains("analytics: Game_Win Count=1", first);
        Assert.Contains("ad: interstitial PHONE_FULLSCREEN_AD_UNIT_ID", first);
        game.Run("click New Game");
        Assert.Contains("achievement: Classic Master 20%", win(new[] { "click No" }));
        game.Run("click New Game");
        Assert.Contains("achievement: No Luck Needed 100%", win(new string[0]));
        game.Run("click Home", "click Strategy", "wait 100");
        string strategy = win(new string[0]);
        Assert.Contains("achievement: Game Planner 100%\nachievement: Grand Schemer 10%\nachievement: Grand Master 2%", strategy);
        Assert.DoesNotContain("Make it seem easy", strategy);
    }

    [Fact]
    public void ClientVarsArriveOnARetryOnceTheServerAnswers()
    {
        // Only a free address is reserved; nothing listens there while the game starts.
        string url = ServerStandIn.FreeUrl();
        using InProcessGame game = new InProcessGame(url);
        game.Start();
        game.Run("click No");
        using ServerStandIn server = new ServerStandIn(url, "TotalHints=3");
        Assert.Contains("Hints: 3", game.Run("wait 16", "click Classic"));
    }
}
