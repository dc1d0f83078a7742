// Stand-in for the Unity engine's player loop. The host drives it: it builds scenes and prefabs,
// runs frames on a simulated clock, delivers pointer presses, clicks and keys, and broadcasts
// messages such as OnApplicationPause. The rest of this file holds the engine's coroutines,
// Time, Debug, Resources and SceneManager as the game calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class PendingInvoke { public MonoBehaviour target; public string method; public float at; }
        static List<Action> posted = new List<Action>();

        /// <summary>For the plugin stand-ins: runs an answer in the next frame, as a native plugin
        /// answers the game later.</summary>
        public static void Post(Action answer) { posted.Add(answer); }

        internal static List<GameObject> sceneObjects = new List<GameObject>();
        internal static List<PendingInvoke> invokes = new List<PendingInvoke>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static int sceneToLoad = -1;
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>While true, new GameObjects are prefabs: templates outside the scene.</summary>
        public static bool BuildingPrefabs;
        /// <summary>The simulated length of one frame in seconds.</summary>
        const float FrameStep = 1f / 30f;
        public static int ActiveScene { get; private set; }
        public static IEnumerable<GameObject> SceneObjects { get { return sceneObjects.Where(g => !g.destroyed).ToList(); } }
        /// <summary>True while an animator state, a destruction or a scene load is pending.</summary>
        public static bool Busy { get { return destroyQueue.Count > 0 || posted.Count > 0 || sceneToLoad >= 0 || Animator.AnyRunning; } }

        public static void RegisterResource(string path, Object prefab) { resources[path] = prefab; }
        public static void RegisterScene(int index, Action build) { scenes[index] = build; }
        internal static Object LoadResource(string path) { Object o; return resources.TryGetValue(path.Replace('\\', '/'), out o) ? o : null; }
        internal static void LoadScene(int index) { sceneToLoad = index; }

        /// <summary>Loads a scene at once (the host's start).</summary>
        public static void StartScene(int index) { sceneToLoad = index; DoSceneLoad(); }

        static void DoSceneLoad()
        {
            int index = sceneToLoad;
            sceneToLoad = -1;
            foreach (GameObject go in sceneObjects.ToList())
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            ActiveScene = index;
            // As the engine loads a scene: every object is built and wired first, then each
            // wakes (Awake, OnEnable) in the order it was made.
            int first = sceneObjects.Count;
            Loading = true;
            try { scenes[index](); }
            finally { Loading = false; }
            foreach (GameObject go in sceneObjects.Skip(first).ToList())
                if (!go.destroyed && go.transform.parent == null) Activate(go);
        }

        internal static bool Loading;

        /// <summary>Runs one frame: pointer messages, Start, Invoke, Update, coroutines, animators,
        /// end of frame, then destruction and scene loading.</summary>
        public static void Step()
        {
            Time.Advance(FrameStep);
            Input.DispatchMouse();
            RunStarts();
            List<Action> answers = posted.ToList();
            posted.Clear();
            foreach (Action answer in answers) answer();
            foreach (PendingInvoke i in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (i.target != null) Call(i.target, FindMethod(i.target.GetType(), i.method), null);
            }
            foreach (MonoBehaviour b in AllBehaviours().OfType<MonoBehaviour>().Where(b => b.started && b.isActiveAndEnabled).ToList())
                if (b.isActiveAndEnabled && b != null) Send(b, "Update");
            foreach (Coroutine c in coroutines.ToList()) if (c.ReadyToResume(false)) Advance(c);
            Animator.UpdateAll();
            foreach (Coroutine c in coroutines.ToList()) if (c.ReadyToResume(true)) Advance(c);
            foreach (KeyValuePair<Object, float> d in destroyQueue.Where(d => d.Value <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.Key);
            }
            if (sceneToLoad >= 0) DoSceneLoad();
            Input.EndFrame();
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                List<Behaviour> pending = AllBehaviours().Where(b => b.awoken && !b.started && b.isActiveAndEnabled).ToList();
                if (pending.Count == 0) return;
                foreach (Behaviour b in pending)
                {
                    if (b.started || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    object result = Send(b, "Start");
                    if (result is IEnumerator) ((MonoBehaviour)b).StartCoroutine((IEnumerator)result);
                    // As the engine does, each object hears OnApplicationPause(false) as it starts.
                    if (b.isActiveAndEnabled) Send(b, "OnApplicationPause", false);
                }
            }
        }

        static IEnumerable<Behaviour> AllBehaviours()
        {
            return sceneObjects.Where(g => !g.destroyed).SelectMany(g => g.components.OfType<Behaviour>()).Where(b => !b.destroyed).ToList();
        }

        /// <summary>Sends a message to every active behaviour, as the engine does with
        /// OnApplicationPause.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (Behaviour b in AllBehaviours().Where(b => b.isActiveAndEnabled).ToList()) Send(b, message, args);
        }

        /// <summary>Sends a message to the behaviours of one object (mouse messages, context menus).</summary>
        public static void SendMessage(GameObject go, string message, params object[] args)
        {
            foreach (Behaviour b in go.components.OfType<MonoBehaviour>().ToList()) if (!b.destroyed) Send(b, message, args);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(mi => mi.Name == name);
            methods[key] = m;
            return m;
        }

        internal static object Send(Behaviour b, string message, params object[] args)
        {
            return Call(b, FindMethod(b.GetType(), message), args);
        }

        static object Call(object target, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void Wake(Component c)
        {
            if (Loading) return;
            Behaviour b = c as Behaviour;
            if (b == null || b.awoken) return;
            b.awoken = true;
            Send(b, "Awake");
            if (b.enabled && b.gameObject.activeInHierarchy && !b.onEnableCalled && !b.destroyed)
            {
                b.onEnableCalled = true;
                Send(b, "OnEnable");
            }
        }

        /// <summary>Awake and OnEnable for an object that has become active, then its children.</summary>
        internal static void Activate(GameObject go)
        {
            if (Loading || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList())
            {
                if (!go.activeInHierarchy) return;
                Behaviour b = c as Behaviour;
                if (b == null || b.destroyed) continue;
                if (!b.awoken) Wake(b);
                else if (b.enabled && !b.onEnableCalled) { b.onEnableCalled = true; Send(b, "OnEnable"); b.OnEnabledChanged(); }
            }
            foreach (Transform child in go.transform.children.ToList()) Activate(child.gameObject);
        }

        internal static List<Behaviour> ActiveBehaviours(GameObject go)
        {
            List<Behaviour> list = new List<Behaviour>();
            if (go.activeInHierarchy) Collect(go, list);
            return list;
        }
        static void Collect(GameObject go, List<Behaviour> list)
        {
            if (!go.activeSelf) return;
            list.AddRange(go.components.OfType<Behaviour>().Where(b => b.awoken && !b.destroyed));
            foreach (Transform child in go.transform.children) Collect(child.gameObject, list);
        }

        internal static void QueueDestroy(Object obj, float t) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component c = (Component)obj;
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                Behaviour b = c as Behaviour;
                if (b != null) Retire(b);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            foreach (Behaviour b in ActiveBehaviours(go)) if (b.onEnableCalled) { b.onEnableCalled = false; Send(b, "OnDisable"); }
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            go.transform.parentRaw = null;
            Retire(go);
        }

        static void Retire(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                Behaviour b = c as Behaviour;
                if (b != null) Retire(b);
                c.destroyed = true;
            }
            go.destroyed = true;
            sceneObjects.Remove(go);
            foreach (Transform child in go.transform.children.ToList()) Retire(child.gameObject);
        }

        static void Retire(Behaviour b)
        {
            if (b.onEnableCalled) { b.onEnableCalled = false; Send(b, "OnDisable"); }
            if (b.awoken) Send(b, "OnDestroy");
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null) { mb.StopAllCoroutines(); invokes.RemoveAll(i => i.target == (object)mb); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            owner.coroutines.Add(c);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                c.Clear();
                bool more;
                try { more = c.routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (c.done) return;
                if (!more) { Finish(c); return; }
                object current = c.routine.Current;
                if (current is IEnumerator)
                {
                    Coroutine child = StartCoroutine(c.owner, (IEnumerator)current, null);
                    if (child == null || child.done) continue;
                    c.waitingFor = child;
                    child.waiters.Add(c);
                    return;
                }
                if (current is Coroutine)
                {
                    Coroutine child = (Coroutine)current;
                    if (child.done) continue;
                    c.waitingFor = child;
                    child.waiters.Add(c);
                    return;
                }
                if (current is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)current).seconds;
                else if (current is WaitForEndOfFrame) c.endOfFrame = true;
                else if (current is CustomYieldInstruction) c.custom = (CustomYieldInstruction)current;
                else c.resumeFrame = Time.frameCount + 1;
                return;
            }
        }

        internal static void Finish(Coroutine c)
        {
            c.Stop();
            foreach (Coroutine w in c.waiters.ToList())
                if (!w.done && w.waitingFor == c) { w.waitingFor = null; Advance(w); }
        }

        internal static void Remove(Coroutine c)
        {
            coroutines.Remove(c);
            if (c.owner != null) c.owner.coroutines.Remove(c);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done, endOfFrame;
        internal int resumeFrame = -1;
        internal float resumeAt = -1;
        internal CustomYieldInstruction custom;
        internal Coroutine waitingFor;
        internal List<Coroutine> waiters = new List<Coroutine>();

        internal void Clear() { endOfFrame = false; resumeFrame = -1; resumeAt = -1; custom = null; waitingFor = null; }
        internal void Stop() { done = true; Engine.Remove(this); }

        internal bool ReadyToResume(bool endOfFramePhase)
        {
            if (done || waitingFor != null) return false;
            if (endOfFramePhase) return endOfFrame;
            if (resumeFrame >= 0) return Time.frameCount >= resumeFrame;
            if (resumeAt >= 0) return Time.time >= resumeAt;
            if (custom != null) return !custom.keepWaiting;
            return false;
        }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    /// <summary>The simulated clock: a fixed step a frame, never the wall clock.</summary>
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale = 1;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Each Step adds the same fixed frame, scaled by timeScale for time and deltaTime, however
        /// much real time has passed. Unity measures the real time between frames.
        /// </summary>
        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step * timeScale;
            time += deltaTime;
            unscaledTime += step;
            unscaledDeltaTime = step;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// All levels go to standard error here, with a text prefix for warnings, errors and
        /// exceptions. Unity sends them to its console and log file.
        /// </summary>
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Engine.LoadResource(path); }
        /// <summary>
        /// The type argument is ignored here, so whatever is registered at the path comes back.
        /// Unity returns only an asset of that type.
        /// </summary>
        public static Object Load(string path, Type type) { return Engine.LoadResource(path); }
        public static T Load<T>(string path) where T : Object { return Engine.LoadResource(path) as T; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }
    }
}
