// Stand-in for the Unity engine's player loop: the scenes and assets the host registers, the frame
// (Start, FixedUpdate, Update, coroutines, LateUpdate, then destruction and scene loads at its
// end), the lifecycle called by name on private methods, and Instantiate's hierarchy clone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float Step = 0.02f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool loading, buildingAsset;
        internal static int frame;
        internal static float time;
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string nextScene;

        public static bool quit { get; internal set; }
        public static string scene { get; private set; }

        /// <summary>Forgets every object, scene and service state, as a fresh start of the game.</summary>
        public static void Reset()
        {
            foreach (var o in Object.live.Values) o.destroyed = true;
            Object.live.Clear();
            objects.Clear(); destroyQueue.Clear(); coroutines.Clear(); scenes.Clear(); Resources.assets.Clear();
            Input.held.Clear(); Input.heldLastFrame.Clear(); Input.mouseHeld.Clear(); Input.axes.Clear();
            Time.timeScale = 1; frame = 0; time = 0; quit = false; scene = nextScene = null;
            Photon.Pun.PhotonNetwork.Reset();
            Photon.Chat.ChatClient.Reset();
            PlayFab.PlayFabClientAPI.session = null;
            Networking.Match.NetworkMatch.matches.Clear();
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void RegisterAsset(string path, Func<Object> build)
        {
            buildingAsset = true;
            try { Resources.assets[path] = build(); } finally { buildingAsset = false; }
        }

        /// <summary>Loads the first scene at once, as the player does at start.</summary>
        public static void Start(string sceneName) { nextScene = sceneName; EndOfFrame(); }

        internal static void LoadScene(string name) => nextScene = name;

        internal static IEnumerable<GameObject> Active() => objects.Where(g => g.activeInHierarchy).ToList();

        static List<MonoBehaviour> Behaviours() => Active().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        public static void Frame()
        {
            frame++;
            time += Time.deltaTime;
            Photon.Pun.PhotonNetwork.DeliverCallbacks();
            foreach (var b in Behaviours().Where(b => !b.started && Runs(b))) { b.started = true; Call(b, "Start"); }
            // FixedUpdate runs exactly once in every frame with a positive timeScale; Unity runs
            // it zero or more times per frame, by how much fixed time has passed.
            if (Time.timeScale > 0) foreach (var b in Behaviours().Where(b => b.started)) if (Runs(b)) Call(b, "FixedUpdate");
            foreach (var b in Behaviours().Where(b => b.started)) if (Runs(b)) Call(b, "Update");
            foreach (var c in coroutines.ToList())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (c.resumeFrame <= frame && c.resumeAt <= time + 1e-4f) Safely(c.Step);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var b in Behaviours().Where(b => b.started)) if (Runs(b)) Call(b, "LateUpdate");
            Photon.Pun.PhotonNetwork.SerializeViews();
            EndOfFrame();
            Input.heldLastFrame = new HashSet<KeyCode>(Input.held);
        }

        static void EndOfFrame()
        {
            DestroyQueued();
            if (nextScene == null) return;
            foreach (var g in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) DestroyTree(g);
            scene = nextScene;
            nextScene = null;
            var before = objects.Count;
            loading = true;
            // A name that was never registered makes this lookup throw after the old roots are
            // already destroyed, unlike Unity, which logs an error and keeps the current scene.
            try { scenes[scene](); } finally { loading = false; }
            foreach (var g in objects.Skip(before).Where(g => g.activeInHierarchy).ToList())
                foreach (var c in g.components.ToList()) Activate(c);
            DestroyQueued();
        }

        static void DestroyQueued()
        {
            var queue = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (var o in queue)
            {
                if (o is GameObject g) DestroyTree(g);
                else if (o is Component c && !c.destroyed) { c.destroyed = true; c.gameObject.components.Remove(c); }
                else o.destroyed = true;
            }
        }

        static void DestroyTree(GameObject root)
        {
            if (root.destroyed) return;
            root.transform.parent = null;
            foreach (var g in root.Tree().ToList())
            {
                g.destroyed = true;
                objects.Remove(g);
                Object.live.Remove(g.GetInstanceID());
                foreach (var c in g.components) { c.destroyed = true; Object.live.Remove(c.GetInstanceID()); }
            }
        }

        /// <summary>Awake once, then OnEnable, as an object becomes active.</summary>
        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour b) || b.destroyed) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.destroyed) Call(b, "OnEnable");
        }

        internal static void CallAll(string method, params object[] args)
        {
            foreach (var b in Behaviours()) if (Runs(b)) Call(b, method, args);
        }

        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a lifecycle method by name, private ones too; an exception is logged and the frame goes on.</summary>
        internal static void Call(object target, string name, params object[] args)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = key.Item1; m == null && t != null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                methods[key] = m;
            }
            if (m != null) Safely(() => m.Invoke(target, args));
        }

        public static void Safely(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                var where = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
                Console.WriteLine(e.GetType().Name + ": " + e.Message + (where == null ? "" : " (" + where + ")"));
            }
        }

        /// <summary>Clones the whole hierarchy; fields that point inside it point at the clone's own parts.</summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var wasLoading = loading;
            loading = true;
            var root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map) if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            if (position != null)
            {
                foreach (var g in root.Tree()) g.transform.position = position.Value + (g.transform.position - source.transform.position);
                root.transform.rotation = rotation;
            }
            loading = wasLoading;
            if (!loading)
                foreach (var g in root.Tree().Where(g => g.activeInHierarchy).ToList())
                    foreach (var c in g.components.ToList()) Activate(c);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
            g.transform.parent = parent;
            map[source] = g;
            map[source.transform] = g.transform;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                g.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children) CloneTree(child.gameObject, g.transform, map);
            return g;
        }

        /// <summary>Copies what Unity serializes: public fields and [SerializeField] ones.</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic && !f.IsInitOnly || f.IsDefined(typeof(SerializeField)))
                    {
                        var value = f.GetValue(from);
                        // A non-Object reference, such as a list or a plain class, is shared
                        // between the original and the clone, unlike Unity, which gives the clone
                        // its own copy. A public field marked NonSerialized is copied here too,
                        // though Unity skips it.
                        f.SetValue(to, value is Object o && map.TryGetValue(o, out var inside) ? inside : value);
                    }
        }
    }
}
