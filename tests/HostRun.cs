using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>Runs the host in a child process with a command script, as a player would type it,
/// and splits its output into the screen printed after each command.</summary>
public class HostRun
{
    public readonly string Output;
    public readonly string[] Screens;
    /// <summary>What the game logged (standard error).</summary>
    public readonly string Log;

    /// <param name="server">where the game's server requests and AdController's reachability probe
    /// go (GAME_SERVER_URL, http_proxy); by default a closed port, so the game is offline.</param>
    public HostRun(string script, string dataPath = null, int seed = 1, string extraArgs = "", string server = "http://127.0.0.1:9")
    {
        dataPath = dataPath ?? NewDataPath();
        string hostDll = Path.Combine(AppContext.BaseDirectory, "Host.dll");
        ProcessStartInfo start = new ProcessStartInfo("dotnet", string.Format("\"{0}\" --data \"{1}\" --seed {2} {3}", hostDll, dataPath, seed, extraArgs))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false
        };
        start.Environment["GAME_SERVER_URL"] = start.Environment["http_proxy"] = server;
        System.Text.StringBuilder log = new System.Text.StringBuilder();
        using (Process p = Process.Start(start))
        {
            p.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            p.BeginErrorReadLine();
            p.StandardInput.Write(script.Replace("\r", "") + "\nquit\n");
            p.StandardInput.Close();
            Output = p.StandardOutput.ReadToEnd();
            if (!p.WaitForExit(120000)) p.Kill();
            p.WaitForExit();
        }
        lock (log) Log = log.ToString();
        Screens = Regex.Split(Output, @"^> .*$", RegexOptions.Multiline);
    }

    public static string NewDataPath()
    {
        string path = Path.Combine(Path.GetTempPath(), "pyramid-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>The screen printed after the last command.</summary>
    public string Last { get { return Screens.Last(); } }

    public static string State(string screen) { return Regex.Match(screen, @"^state: (\S+)", RegexOptions.Multiline).Groups[1].Value; }

    /// <summary>The cards of a table row ("row 7") or column ("column 1") as printed: slot:code, * when covered.</summary>
    public static string[] Row(string screen, string row)
    {
        Match m = Regex.Match(screen, "^  " + row + ": ?(.*)$", RegexOptions.Multiline);
        return m.Success ? m.Groups[1].Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
    }

    public static int Count(string screen, string name) { return int.Parse(Regex.Match(screen, name + @": \+?(\d+)").Groups[1].Value); }

    /// <summary>The game time shown, in seconds.</summary>
    public static int Time(string screen)
    {
        Match m = Regex.Match(screen, @"Time: (\d+):(\d+)");
        return int.Parse(m.Groups[1].Value) * 60 + int.Parse(m.Groups[2].Value);
    }
}
