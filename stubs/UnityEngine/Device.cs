// Stand-in for the Unity engine's device-facing statics: Input (touches, mouse, keys, gyro, set
// by the host each frame and turned into mouse messages as the engine does), Screen (size,
// dpi and orientation set by the host), Application, SystemInfo, Cursor and PlayerPrefs kept
// in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode { None, H = 104, N = 110 }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public enum SystemLanguage { English = 10 }

    public struct Touch
    {
        public Vector2 position;
    }

    public class Gyroscope
    {
        public bool enabled;
        Vector3 rate;
        /// <summary>The host sets the device's rate; a disabled gyroscope reads zero.</summary>
        public Vector3 rotationRateUnbiased { get { return enabled ? rate : Vector3.zero; } set { rate = value; } }
    }

    public static class Input
    {
        static bool pointerDown, wasDown;
        static Vector2 pointer;
        static GameObject pressed;
        static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static readonly Gyroscope gyro = new Gyroscope();

        /// <summary>Host-side: the pointer (one finger) for the next frame.</summary>
        public static void SetPointer(Vector2 screenPosition, bool down) { pointer = screenPosition; pointerDown = down; }
        /// <summary>Host-side: a key pressed in the next frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        public static int touchCount { get { return pointerDown || wasDown ? 1 : 0; } }
        /// <summary>
        /// Any index gives the one pointer here, and the Touch carries only its position. Unity
        /// throws an ArgumentException for an index not below touchCount.
        /// </summary>
        public static Touch GetTouch(int index)
        {
            return new Touch { position = pointer };
        }
        /// <summary>
        /// Only button 0 can read true here, and it follows the host's pointer. Unity also reports
        /// the right (1) and middle (2) buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && pointerDown; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        /// <summary>OnMouseDown, OnMouseDrag, OnMouseUp and OnMouseUpAsButton for the collider under
        /// the pointer, sent only while that collider is enabled and its object active.</summary>
        internal static void DispatchMouse()
        {
            if (pointerDown && !wasDown)
            {
                Collider hit = HitUnderPointer();
                pressed = hit != null ? hit.gameObject : null;
                if (pressed != null) Engine.SendMessage(pressed, "OnMouseDown");
            }
            else if (pointerDown && wasDown)
            {
                if (Reachable(pressed)) Engine.SendMessage(pressed, "OnMouseDrag");
            }
            else if (!pointerDown && wasDown && pressed != null)
            {
                GameObject target = pressed;
                pressed = null;
                if (Reachable(target))
                {
                    Engine.SendMessage(target, "OnMouseUp");
                    Collider hit = HitUnderPointer();
                    if (hit != null && hit.gameObject == target && Reachable(target)) Engine.SendMessage(target, "OnMouseUpAsButton");
                }
            }
        }

        static bool Reachable(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            Collider c = go.GetComponent<Collider>();
            return c != null && c.enabled;
        }

        static Collider HitUnderPointer()
        {
            Camera cam = Camera.main;
            if (cam == null) return null;
            Vector3 near = cam.ScreenToWorldPoint(new Vector3(pointer.x, pointer.y, 1));
            return Collider.Hit(cam.transform.position, near - cam.transform.position);
        }

        internal static void EndFrame()
        {
            wasDown = pointerDown;
            keysDown.Clear();
        }
    }

    public static class Screen
    {
        static ScreenOrientation requested = ScreenOrientation.AutoRotation;
        /// <summary>Host-side: the device's size, dpi and physical orientation.</summary>
        public static int width = 1080, height = 1920;
        public static float dpi = 420;
        public static ScreenOrientation deviceOrientation = ScreenOrientation.Portrait;

        public static ScreenOrientation orientation
        {
            get { return requested == ScreenOrientation.AutoRotation ? deviceOrientation : requested; }
            set { requested = value; }
        }
    }

    public static class Application
    {
        static string dataPath;
        /// <summary>The data folder: the host's --data option, else ./data.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null) dataPath = Path.GetFullPath("data");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; }
        }
        /// <summary>
        /// This is fixed to Android here, whatever the host runs on. Unity reports the platform the
        /// player runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string bundleIdentifier = "com.zalvovia.pyramid";
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        /// <summary>
        /// This only prints the address here. Unity hands the address to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("open url: " + url); }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Host"; } }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static string Get(string key) { string v; return Values.TryGetValue(key, out v) ? v : null; }
        /// <summary>
        /// Each set writes the whole file at once here. Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        static void Set(string key, string value) { Values[key] = value; Save(); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        /// <summary>
        /// Values are kept as text here, so a key set with SetString reads back through GetInt when
        /// its text parses as an int. Unity keeps a type for each key and gives the default when
        /// the types differ.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { int v; return int.TryParse(Get(key), out v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }
}
