// The host's options: they stand in for the device and the engine's settings.
using System;
using System.IO;
using UnityEngine;

public class HostOptions
{
    public const string Usage = "usage: dotnet run --project host -- [klondike] [--data DIR] [--seed N] [--size WxH] [--dpi N] [--orientation portrait|landscape]";

    /// <summary>
    /// The default data folder is resolved once, against the working directory at construction; a
    /// `--data` value is made absolute the same way, so later changes of directory do not move it.
    /// </summary>
    public string DataPath = Path.GetFullPath("data");
    /// <summary>
    /// Without `--seed`, each run seeds Unity's random generator from the tick count and deals
    /// differently; pass `--seed` for repeatable runs.
    /// </summary>
    public int Seed = Environment.TickCount;
    /// <summary>
    /// GameHost puts the larger of these on the long side for the chosen orientation, so `--size
    /// 1920x1080` and `--size 1080x1920` give the same screen.
    /// </summary>
    public int Width = 1080, Height = 1920;
    public float Dpi = 420;
    public bool Landscape, Klondike;

    public static HostOptions Parse(string[] args)
    {
        HostOptions o = new HostOptions();
        for (int i = 0; i < args.Length; i++)
        {
            // Each option but `klondike` consumes the following argument; for the last argument
            // `value` is null, and an option that needs a value then throws while parsing it.
            string value = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                // `continue` skips the `i++` below, since this word takes no value.
                case "klondike": o.Klondike = true; continue;
                case "--data": o.DataPath = Path.GetFullPath(value); break;
                case "--seed": o.Seed = int.Parse(value); break;
                case "--dpi": o.Dpi = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
                case "--size":
                    // The size is split on a lowercase x: "720x1280" sets Width 720 and Height
                    // 1280.
                    string[] wh = value.Split('x');
                    o.Width = int.Parse(wh[0]);
                    o.Height = int.Parse(wh[1]);
                    break;
                // Any value but exactly "landscape" leaves the host in portrait.
                case "--orientation": o.Landscape = value == "landscape"; break;
                default: throw new ArgumentException("unknown option: " + args[i]);
            }
            // Steps over the value just consumed, so it is not read as an option.
            i++;
        }
        return o;
    }
}
