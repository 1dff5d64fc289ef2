// A stand-in of the Unity engine (no rendering, no audio device): World is what the host uses to drive it.
// It holds the scene, runs the frames (Start, Update, coroutines, animators, audio, destroy, scene load),
// dispatches pointer events and loads resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class World
    {
        public static Action<string> Output = Console.WriteLine;
        public static string ResourcesPath, DataPath, PersistentDataPath, StreamingAssetsPath;
        public static bool QuitRequested { get; internal set; }

        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static string pendingScene;
        internal static int frame;
        internal static double time, levelStart;
        static bool inStep;
        static int deferAwake;
        static List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        static List<Action> queuedEvents = new List<Action>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        static Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static Dictionary<string, string> files;
        static string filesRoot;
        static readonly Dictionary<(Type, string), MethodInfo> hooks = new Dictionary<(Type, string), MethodInfo>();

        public static IEnumerable<GameObject> Roots => roots.ToArray();

        public static void Reset()
        {
            foreach (var c in components)
                c.destroyed = c.gameObject.destroyed = true;
            foreach (var a in assets.Values)
                a.destroyed = true;
            roots.Clear();
            components.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            pendingAwake.Clear();
            queuedEvents.Clear();
            scenes.Clear();
            prefabs.Clear();
            assets.Clear();
            files = null;
            pendingScene = null;
            frame = 0;
            time = levelStart = 0;
            deferAwake = 0;
            QuitRequested = false;
            Time.timeScale = 1f;
            Input.Reset();
            Screen.Reset();
            Application.loadedLevelName = "";
            Application.targetFrameRate = -1;
            QualitySettings.vSyncCount = 1;
            // Random is reseeded with 0 here, so every run repeats; Unity seeds it differently on
            // each start.
            Random.rng = new System.Random(0);
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void RegisterPrefab(string path, Func<GameObject> build) => prefabs[Key(path)] = build;
        public static void RegisterAsset(string path, Object asset) => assets[Key(path)] = asset;
        internal static bool HasScene(string name) => scenes.ContainsKey(name);
        static string Key(string path) => path.Replace('\\', '/').ToLowerInvariant();

        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (var root in roots.ToArray())
                if (!root.keep)
                    DestroyNow(root);
            Application.loadedLevelName = name;
            levelStart = inStep ? time + Time.deltaTime : time;
            Output("Scene: " + name);
            Build(build);
        }

        static T Build<T>(Func<T> build)
        {
            deferAwake++;
            try
            {
                return build();
            }
            finally
            {
                if (--deferAwake == 0)
                {
                    var list = pendingAwake.ToArray();
                    pendingAwake.Clear();
                    foreach (var b in list)
                        Awaken(b);
                }
            }
        }

        static void Build(Action build) => Build<object>(() => { build(); return null; });

        /// <summary>
        /// Only Awake, Start and Update are ever called on behaviours. Unity also calls OnEnable,
        /// OnDisable, LateUpdate, FixedUpdate, OnDestroy and others, and none of these run here.
        /// </summary>
        public static void Step()
        {
            inStep = true;
            Input.BeginFrame();
            var events = queuedEvents.ToArray();
            queuedEvents.Clear();
            foreach (var e in events)
                Call(e);

            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
                if (!b.started && b.awoken && Live(b))
                {
                    b.started = true;
                    CallHook(b, "Start");
                }
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
                if (b.started && Live(b))
                    CallHook(b, "Update");

            foreach (var c in coroutines.ToArray())
                if (!c.done && Ready(c))
                    Resume(c);
            foreach (var a in components.OfType<Animator>().ToArray())
                if (Live(a))
                    a.Advance();
            foreach (var s in components.OfType<AudioSource>().ToArray())
                if (Live(s))
                    s.Advance(Time.unscaledDeltaTime);

            var destroy = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (var o in destroy)
                DestroyNow(o);
            if (pendingScene != null)
            {
                var scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
            time += Time.deltaTime;
            frame++;
            inStep = false;
        }

        public static void Run(float seconds)
        {
            double end = time + seconds - 1e-5;
            while (time < end && !QuitRequested)
                Step();
        }

        static bool Live(Behaviour b) => !b.destroyed && b.isActiveAndEnabled;

        // Calls a callback as Unity does: an exception is logged and the frame goes on.
        internal static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            var at = (e.StackTrace ?? "").Split('\n').FirstOrDefault()?.Trim();
            Debug.LogError(e.GetType().Name + ": " + e.Message + (string.IsNullOrEmpty(at) ? "" : " " + at));
        }

        static void CallHook(MonoBehaviour b, string name)
        {
            var type = b.GetType();
            if (!hooks.TryGetValue((type, name), out var m))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                hooks[(type, name)] = m;
            }
            if (m != null)
                Call(() => m.Invoke(b, null));
        }

        // Awake: at once on an active object, deferred while a builder runs, else when the object becomes active.
        internal static void Awaken(MonoBehaviour b)
        {
            if (b.awoken || b.destroyed)
                return;
            if (deferAwake > 0)
                pendingAwake.Add(b);
            else if (b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                CallHook(b, "Awake");
            }
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now)
            {
                foreach (var g in go.Tree())
                    foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
                        Awaken(b);
            }
            else if (wasActive && !now)
            {
                foreach (var c in coroutines.ToArray())
                    if (!c.owner.gameObject.activeInHierarchy)
                        Stop(c);
            }
        }

        internal static IEnumerable<GameObject> AllObjects() => roots.ToArray().SelectMany(r => r.Tree());

        /// <summary>
        /// Only a template returned by Load for a registered prefab can be cloned, by running its
        /// builder again; anything else throws. Unity's Instantiate copies any object.
        /// </summary>
        internal static GameObject Instantiate(Object original, Vector3 position)
        {
            var template = original as GameObject;
            if (template == null || template.prefab == null)
                throw new ArgumentException("Instantiate: only prefabs registered with World.RegisterPrefab can be cloned");
            return Build(() =>
            {
                var clone = template.prefab();
                clone.name = template.name + "(Clone)";
                clone.transform.localPosition = position;
                clone.SetActive(true);
                return clone;
            });
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed)
                return;
            // A Transform passed here is silently ignored, whereas Unity logs an error when asked
            // to destroy a Transform.
            if (o is GameObject go)
            {
                foreach (var g in go.Tree().ToArray())
                {
                    g.destroyed = true;
                    foreach (var c in g.components)
                    {
                        c.destroyed = true;
                        components.Remove(c);
                    }
                }
                if (go.transform.parent != null)
                    go.transform.parent.children.Remove(go.transform);
                else
                    roots.Remove(go);
            }
            else if (o is Transform)
                return;
            else if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                components.Remove(c);
            }
            else
                o.destroyed = true;
            foreach (var c in coroutines.ToArray())
                if (c.owner.destroyed)
                    Stop(c);
        }

        // Coroutines --------------------------------------------------------------------------------------

        static bool Ready(Coroutine c)
        {
            if (c.wait is Coroutine w)
                return w.done;
            if (c.yieldFrame >= frame)
                return false;
            return !(c.wait is WaitForSeconds) || time >= c.resumeAt - 1e-5;
        }

        internal static void Resume(Coroutine c)
        {
            while (!c.done)
            {
                c.wait = null;
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    more = false;
                }
                if (c.done)
                    return;
                if (!more)
                {
                    Finish(c);
                    return;
                }
                var y = c.routine.Current;
                if (y is IEnumerator nested)
                    y = c.owner.StartCoroutine(nested);
                c.yieldFrame = frame;
                if (y is Coroutine w)
                {
                    if (w.done)
                        continue;
                    c.wait = w;
                }
                else if (y is WaitForSeconds s)
                {
                    c.wait = s;
                    c.resumeAt = time + s.seconds;
                }
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            Stop(c);
            foreach (var w in coroutines.ToArray())
                if (!w.done && w.wait == c)
                    Resume(w);
        }

        internal static void Stop(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        // Pointer and keys -------------------------------------------------------------------------------

        public static bool Click(GameObject target)
        {
            if (!Reachable(target))
                return false;
            Input.pressQueue.Add(KeyCode.Mouse0);
            queuedEvents.Add(() =>
            {
                if (!Reachable(target))
                    return;
                // Handlers receive only PointerDown here. A Unity click also sends PointerUp and
                // PointerClick, and Unity's Button fires onClick on the click, not on the down.
                Dispatch<IPointerDownHandler>(target, EventTriggerType.PointerDown, new PointerEventData(), (h, d) => h.OnPointerDown(d));
                for (var t = target.transform; t != null; t = t.parent)
                {
                    var button = t.GetComponent<Button>();
                    if (button == null)
                        continue;
                    if (button.interactable && button.isActiveAndEnabled && GroupsAllow(t, g => g.interactable))
                        button.onClick.Invoke();
                    break;
                }
            });
            return true;
        }

        public static bool Enter(GameObject target) =>
            Queue(target, () => Dispatch<IPointerEnterHandler>(target, EventTriggerType.PointerEnter, new PointerEventData(), (h, d) => h.OnPointerEnter(d)));

        public static bool Exit(GameObject target) =>
            Queue(target, () => Dispatch<IPointerExitHandler>(target, EventTriggerType.PointerExit, new PointerEventData(), (h, d) => h.OnPointerExit(d)));

        /// <summary>
        /// Scroll reaches only EventTrigger entries, since no handler call is passed; Unity would
        /// also call components that implement IScrollHandler.
        /// </summary>
        public static bool Scroll(GameObject target, float dy) =>
            Queue(target, () => Dispatch<EventTrigger>(target, EventTriggerType.Scroll, new PointerEventData { scrollDelta = new Vector2(0, dy) }, null));

        public static void PressKey(KeyCode key) => Input.pressQueue.Add(key);

        public static void HoldKey(KeyCode key)
        {
            if (Input.held.Add(key))
                Input.holdQueue.Add(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            Input.held.Remove(key);
            Input.holdQueue.Remove(key);
        }

        static bool Queue(GameObject target, Action dispatch)
        {
            if (!Reachable(target))
                return false;
            queuedEvents.Add(() =>
            {
                if (Reachable(target))
                    dispatch();
            });
            return true;
        }

        static bool Reachable(GameObject target) => target && target.activeInHierarchy && GroupsAllow(target.transform, g => g.blocksRaycasts);

        static bool GroupsAllow(Transform t, Func<CanvasGroup, bool> allows)
        {
            for (; t != null; t = t.parent)
                if (t.GetComponents<CanvasGroup>().Any(g => g.enabled && !allows(g)))
                    return false;
            return true;
        }

        // The nearest object from the target upward with a handler T or an EventTrigger entry of that type receives it.
        static void Dispatch<T>(GameObject target, EventTriggerType type, PointerEventData data, Action<T, PointerEventData> call)
        {
            for (var t = target.transform; t != null; t = t.parent)
            {
                var handlers = call == null ? new T[0] : t.GetComponents<T>().Where(h => !(h is Behaviour b) || b.enabled).ToArray();
                var entries = t.GetComponents<EventTrigger>().Where(e => e.enabled)
                    .SelectMany(e => e.delegates).Where(e => e.eventID == type).ToArray();
                if (handlers.Length == 0 && entries.Length == 0)
                    continue;
                foreach (var h in handlers)
                    Call(() => call(h, data));
                foreach (var e in entries)
                    Call(() => e.callback.Invoke(data));
                return;
            }
        }

        // Resources --------------------------------------------------------------------------------------

        internal static Object Load(string path)
        {
            var key = Key(path);
            if (assets.TryGetValue(key, out var asset))
                return asset;
            if (prefabs.TryGetValue(key, out var build))
            {
                var template = Build(() =>
                {
                    var root = build();
                    roots.Remove(root);
                    root.SetActive(false);
                    return root;
                });
                template.prefab = build;
                return assets[key] = template;
            }
            if (files == null || filesRoot != ResourcesPath)
            {
                filesRoot = ResourcesPath;
                files = new Dictionary<string, string>();
                if (Directory.Exists(filesRoot))
                    foreach (var f in Directory.GetFiles(filesRoot, "*", SearchOption.AllDirectories))
                    {
                        var rel = Path.GetRelativePath(filesRoot, f);
                        files[Key(Path.ChangeExtension(rel, null))] = f;
                    }
            }
            if (!files.TryGetValue(key, out var file))
                return null;
            var name = Path.GetFileNameWithoutExtension(file);
            var bytes = File.ReadAllBytes(file);
            Object loaded;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".bytes":
                    loaded = new TextAsset(bytes);
                    break;
                case ".png":
                    var texture = new Texture2D(2, 2);
                    texture.LoadImage(bytes);
                    loaded = texture;
                    break;
                case ".wav":
                    loaded = AudioClip.FromWav(bytes);
                    break;
                // Any other extension gives null here, while Unity imports .txt, .json and more
                // image and audio formats as assets.
                default:
                    return null;
            }
            loaded.name = name;
            return assets[key] = loaded;
        }
    }
}
