// The host's engine side: starts the splash scene, runs frames until the game is idle, and turns
// commands into touches, clicks, keys and device events as Unity's player would deliver them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CardGameFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameHost
{
    readonly HostOptions options;
    const float MaxSettleSeconds = 30;
    /// <summary>Where the camera stood when the last command began, and whether it moved since.</summary>
    public static Vector3 CameraRest;
    public static bool CameraShook;

    public GameHost(HostOptions options) { this.options = options; }

    public string Start()
    {
        // The Klondike table is another app: it keeps its data in a folder of its own.
        Application.persistentDataPath = options.Klondike ? System.IO.Path.Combine(options.DataPath, "klondike") : options.DataPath;
        UnityEngine.Random.InitState(options.Seed);
        Screen.width = options.Landscape ? Math.Max(options.Width, options.Height) : Math.Min(options.Width, options.Height);
        Screen.height = options.Landscape ? Math.Min(options.Width, options.Height) : Math.Max(options.Width, options.Height);
        Screen.dpi = options.Dpi;
        Screen.deviceOrientation = options.Landscape ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
        // The reachability probe goes through the standard proxy variable; with none set it is
        // pointed at a closed port on this machine, so the game sees no connection.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("http_proxy")))
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
        Prefabs.Register(options.Klondike);
        Engine.RegisterScene(0, Scenes.BuildSplash);
        Engine.RegisterScene(1, options.Klondike ? (Action)Scenes.BuildKlondike : Scenes.BuildGame);
        Engine.StartScene(0);
        for (int frame = 0; Engine.ActiveScene == 0 && frame < 3000; frame++) Step();
        Settle(0);
        return Printer.Print();
    }

    public void Quit() { Engine.Broadcast("OnApplicationQuit"); }

    public string Execute(string line)
    {
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? string.Join(" ", words.Skip(1)) : null;
        float wait = 0;
        CameraShook = false;
        if (Camera.main != null) CameraRest = Camera.main.transform.position;
        switch (words[0])
        {
            case "tap":
                if (!Tap(arg)) return "no such card or place: " + arg;
                break;
            case "drag":
                if (words.Length != 3 || !Drag(words[1], words[2])) return "usage: drag <card> <card>";
                break;
            case "click":
                if (!Click(arg)) return "no such button: " + arg;
                break;
            case "rotate":
                bool landscape = arg == "landscape";
                if (landscape != (Screen.width > Screen.height))
                {
                    int w = Screen.width;
                    Screen.width = Screen.height;
                    Screen.height = w;
                }
                Screen.deviceOrientation = landscape ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
                break;
            case "tilt":
                Input.gyro.rotationRateUnbiased = new Vector3(0, float.Parse(arg, CultureInfo.InvariantCulture), 0);
                wait = 1;
                break;
            case "pause":
                // A paused app runs no frames until it resumes.
                Engine.Broadcast("OnApplicationPause", true);
                return Printer.Print();
            case "resume":
                Engine.Broadcast("OnApplicationPause", false);
                break;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(arg, true, out key)) return "no such key: " + arg;
                Input.PressKey(key);
                break;
            case "menu":
                if (!Menu(words.Length > 2 ? words[1] : null, words.Length > 2 ? string.Join(" ", words.Skip(2)) : null)) return "usage: menu <object> <item>";
                break;
            case "wait":
                wait = float.Parse(arg, CultureInfo.InvariantCulture);
                break;
            case "show":
                return Printer.Print();
            case "where":
                return Printer.Where(arg) ?? "nothing named " + arg;
            default:
                return "unknown command: " + words[0];
        }
        Settle(wait);
        return Printer.Print();
    }

    /// <summary>Runs frames for at least the given time, then until nothing moves or animates.</summary>
    public static void Settle(float minimumSeconds)
    {
        float start = Time.unscaledTime;
        int quiet = 0;
        string last = null;
        while (Time.unscaledTime - start < minimumSeconds + MaxSettleSeconds)
        {
            Step();
            string now = Snapshot();
            CardGamelogic logic = Printer.ActiveLogic();
            bool moving = logic != null && (logic.isCardMoving || logic.isRefreshingDeck);
            quiet = now == last && !Engine.Busy && !moving ? quiet + 1 : 0;
            last = now;
            if (Time.unscaledTime - start >= minimumSeconds && quiet >= 15) return;
        }
    }

    static void Step()
    {
        // The reachability probe answers in real time; the frame waits for it, so the game's
        // clock stays the same from run to run.
        foreach (AdController ad in Engine.SceneObjects.SelectMany(g => g.GetComponents<AdController>()))
            for (int i = 0; i < 100 && ad.isChecking; i++) System.Threading.Thread.Sleep(20);
        Engine.Step();
        if (Camera.main != null && Camera.main.transform.position != CameraRest) CameraShook = true;
    }

    static string Snapshot()
    {
        CardGamelogic logic = Printer.ActiveLogic();
        string cards = logic == null ? "" : string.Join(";", Printer.AllCards(logic).Select(c => c.transform.position.ToString() + c.isInTransition));
        return UIManager.Instance == null ? cards : UIManager.Instance.currentState + " " + StatTrackingManager.PlayerScore + " " + StatTrackingManager.PlayerMoves + cards;
    }

    static Vector2 ScreenPoint(Vector3 world)
    {
        Vector3 s = Camera.main.WorldToScreenPoint(world);
        return new Vector2(s.x, s.y);
    }

    static Vector3? Place(string name)
    {
        CardGamelogic logic = Printer.ActiveLogic();
        if (logic == null || name == null) return null;
        if (name == "deck" || name == "stock")
        {
            DrawCardTrigger trigger = logic.cardGameLayout.DeckHolder.GetComponentInChildren<DrawCardTrigger>();
            return trigger != null ? trigger.transform.position : logic.cardGameLayout.DeckHolder.position;
        }
        ClassicSolitaireLogic klondike = logic as ClassicSolitaireLogic;
        int n;
        if (klondike != null && name.Length == 2 && int.TryParse(name.Substring(1), out n))
        {
            // Klondike places: foundations f1..f4 and the tops of columns c1..c7.
            if (char.ToLower(name[0]) == 'f' && n >= 1 && n <= 4) return klondike.Foundations[n - 1].FoundationTransform.position;
            if (char.ToLower(name[0]) == 'c' && n >= 1 && n <= 7) return logic.cardGameLayout.CardSlots[n - 1];
        }
        CardBehaviour card = Printer.FindCard(logic, name);
        return card == null ? (Vector3?)null : card.transform.position;
    }

    static bool Tap(string name)
    {
        Vector3? at = Place(name);
        if (at == null) return false;
        Input.SetPointer(ScreenPoint(at.Value), true);
        Step();
        Input.SetPointer(ScreenPoint(at.Value), false);
        Step();
        return true;
    }

    static bool Drag(string from, string to)
    {
        Vector3? a = Place(from), b = Place(to);
        if (a == null || b == null) return false;
        Vector2 start = ScreenPoint(a.Value), end = ScreenPoint(b.Value);
        Input.SetPointer(start, true);
        Step();
        const int steps = 12;
        for (int i = 1; i <= steps; i++)
        {
            Input.SetPointer(start + (end - start) * ((float)i / steps), true);
            Step();
        }
        Input.SetPointer(end, true);
        Step();
        Input.SetPointer(end, false);
        Step();
        return true;
    }

    static bool Click(string name)
    {
        // The topmost of that name: later canvases and panels draw over earlier ones.
        GameObject target = Printer.Clickables().LastOrDefault(g => string.Equals(g.name, name, StringComparison.OrdinalIgnoreCase));
        if (target == null) return false;
        // Pressing a button is a touch of the screen as well: the pointer is down for a frame (off
        // the cards), and the click comes with the release.
        Input.SetPointer(new Vector2(-Screen.width, -Screen.height), true);
        Step();
        Input.SetPointer(new Vector2(-Screen.width, -Screen.height), false);
        ExecuteEvents.Click(target);
        return true;
    }

    /// <summary>Runs a [ContextMenu] item of an object's component, as the editor's menu does.</summary>
    static bool Menu(string objectName, string item)
    {
        GameObject go = Engine.SceneObjects.FirstOrDefault(g => g.activeInHierarchy && g.name == objectName);
        if (go == null) return false;
        foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            foreach (System.Reflection.MethodInfo m in b.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                ContextMenu menu = (ContextMenu)Attribute.GetCustomAttribute(m, typeof(ContextMenu));
                if (menu != null && menu.menuItem == item) { m.Invoke(b, null); return true; }
            }
        return false;
    }
}
