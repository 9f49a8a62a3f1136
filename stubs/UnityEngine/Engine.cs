// Stand-in for the Unity engine: the frame loop and the few hooks the player (and tests) use to do
// Unity's part. These are all of them:
//   Engine.RegisterScene(name, build)    Application.LoadLevel(name) destroys the old scene's objects and calls
//                                        build, which creates the scene's GameObjects. Awake/OnEnable run when
//                                        build returns (as Unity runs them once the scene is loaded), so build
//                                        may set fields after AddComponent; Start runs before each script's
//                                        first Update.
//   Engine.RegisterPrefab(path, build)   Resources.Load(path) returns the prefab: built once on first load, kept
//                                        out of the scene (no lifecycle, no Update, not destroyed by LoadLevel).
//                                        Instantiate(prefab) makes a live copy. A scene build may call
//                                        Resources.Load to give a script's field a prefab.
//   Engine.LoadFirstScene(name)          same as Application.LoadLevel, done at once
//   Engine.Step()                        one frame: input edges, next-frame callbacks, Start, triggers, Update,
//                                        coroutines, Invoke, LateUpdate, end-of-frame coroutines, destroy queue,
//                                        level loading; Time advances by FrameTime first
//   Engine.Run(seconds)                  frames for that much simulated time
//   Engine.Pending                       WWW requests, AsyncOperations and next-frame SDK callbacks not done yet
//                                        (a request stays pending until the frame that resumes its waiters)
//   Engine.Quitting                      set by Application.Quit
//   Engine.Reset()                       for tests: drops every object (no messages), the scene and prefab
//                                        registries, time, input, coroutines, invokes and pending work; the SDK
//                                        stand-in is signed out and unpaid again, PlayerPrefs are read anew
//   Engine.Objects                       the live scene objects
//   Input.Press(key)                     key down during the next frame (then up)
// Messages (Awake, Start, Update, ...) are found by name on the script's class and its bases, public or not,
// and an exception in one is printed and the frame goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Holds the simulated runtime in static collections that Step drains in a fixed order.
    /// Register files each new GameObject as a scene object, or as an asset while LoadPrefab's
    /// build runs. ComponentAdded holds components back while a deferral is open, as during
    /// DoLoad's scene build, and EndDefer marks all of them live before sending any Awake or
    /// OnEnable. Destroying a GameObject first sends OnDisable to the active objects in its
    /// subtree, then OnDestroy to each awoken script from the leaves up, and stops those scripts'
    /// coroutines and invokes. FindMethod caches each lookup by type, name, value type and whether
    /// a value is given.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string, Type, bool), MethodInfo> methods = new Dictionary<(Type, string, Type, bool), MethodInfo>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly List<object> waits = new List<object>();     // WWW and AsyncOperation not yet consumed
        static List<Component> deferred = new List<Component>();
        static int deferDepth;
        static int assetDepth;
        static bool inFrame;
        static bool loading;
        static string levelToLoad;

        internal static int frameCount;
        internal static float time;
        internal static string loadedLevel = string.Empty;

        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        public static bool Quitting { get; internal set; }

        public static IEnumerable<GameObject> Objects
        {
            get { return objects.ToArray(); }
        }

        public static int Pending
        {
            get { return waits.Count + nextFrame.Count; }
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            prefabBuilders[path] = build;
            prefabs.Remove(path);
        }

        public static void LoadFirstScene(string name)
        {
            LoadLevel(name);
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !Quitting; i++)
                Step();
        }

        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            objects.Clear();
            scenes.Clear();
            prefabBuilders.Clear();
            prefabs.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            nextFrame.Clear();
            waits.Clear();
            deferred.Clear();
            deferDepth = 0;
            assetDepth = 0;
            inFrame = false;
            loading = false;
            levelToLoad = null;
            frameCount = 0;
            time = 0f;
            loadedLevel = string.Empty;
            Quitting = false;
            Input.Reset();
            PlayerPrefs.Reset();
            ChannelActivity.Reset();
        }

        public static void Step()
        {
            inFrame = true;
            try
            {
                frameCount++;
                time += FrameTime;
                Input.BeginFrame();
                var consumed = waits.FindAll(IsDone);

                Action[] calls = nextFrame.ToArray();
                nextFrame.Clear();
                foreach (Action call in calls)
                    Guard(call);

                List<MonoBehaviour> scripts = Scripts();
                foreach (MonoBehaviour mb in scripts)
                {
                    if (Runs(mb) && !mb.started)
                    {
                        mb.started = true;
                        Send(mb, "Start");
                    }
                }
                Physics.Step();
                // a script switched on during this pass updates from the next frame on
                foreach (MonoBehaviour mb in scripts.FindAll(mb => Runs(mb) && mb.started))
                {
                    if (Runs(mb))
                        Send(mb, "Update");
                }
                foreach (object w in waits)
                {
                    var op = w as AsyncOperation;
                    if (op != null)
                        op.Advance();
                }
                ResumeCoroutines(false);
                RunInvokes();
                foreach (MonoBehaviour mb in scripts)
                {
                    if (Runs(mb) && mb.started)
                        Send(mb, "LateUpdate");
                }
                ResumeCoroutines(true);
                RunDestroyQueue();
                foreach (object w in consumed)
                    waits.Remove(w);
                foreach (object w in waits.ToArray())
                {
                    var op = w as AsyncOperation;
                    if (op != null && op.ReadyToActivate && levelToLoad == null)
                    {
                        levelToLoad = op.level;
                        op.Activated();
                    }
                }
                if (levelToLoad != null)
                {
                    string level = levelToLoad;
                    levelToLoad = null;
                    DoLoad(level);
                }
            }
            finally
            {
                inFrame = false;
            }
        }

        static bool IsDone(object w)
        {
            var www = w as WWW;
            return www != null ? www.isDone : ((AsyncOperation)w).isDone;
        }

        internal static void AddWait(object w)
        {
            waits.Add(w);
        }

        internal static void NextFrame(Action call)
        {
            nextFrame.Add(call);
        }

        static List<MonoBehaviour> Scripts()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.components)
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null)
                        list.Add(mb);
                }
            }
            return list;
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.live && mb.enabled && mb.go.activeInHierarchy;
        }

        // ---- scenes and prefabs

        internal static void LoadLevel(string name)
        {
            if (!HasScene(name))
                return;
            levelToLoad = name;
            if (inFrame || loading)
                return;
            while (levelToLoad != null)
            {
                string level = levelToLoad;
                levelToLoad = null;
                DoLoad(level);
            }
        }

        internal static bool HasScene(string name)
        {
            if (scenes.ContainsKey(name))
                return true;
            Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        static void DoLoad(string name)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                    DestroyNow(go);
            }
            loadedLevel = name;
            loading = true;
            BeginDefer();
            try
            {
                scenes[name]();
            }
            finally
            {
                EndDefer();
                loading = false;
            }
        }

        internal static GameObject LoadPrefab(string path)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab))
                return prefab;
            Func<GameObject> build;
            if (!prefabBuilders.TryGetValue(path, out build))
                return null;
            assetDepth++;
            try
            {
                prefab = build();
            }
            finally
            {
                assetDepth--;
            }
            prefabs[path] = prefab;
            return prefab;
        }

        // ---- objects and lifecycle

        internal static void Register(GameObject go)
        {
            if (assetDepth > 0)
                go.isAsset = true;
            else
                objects.Add(go);
        }

        internal static void BeginDefer()
        {
            deferDepth++;
        }

        internal static void EndDefer()
        {
            if (--deferDepth > 0)
                return;
            List<Component> list = deferred;
            deferred = new List<Component>();
            foreach (Component c in list)
                c.live = true;
            foreach (Component c in list)
            {
                if (!c.destroyed && c.go.activeInHierarchy)
                    Activated(c);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.go.isAsset)
                return;
            if (deferDepth > 0)
            {
                deferred.Add(c);
                return;
            }
            c.live = true;
            if (c.go.activeInHierarchy)
                Activated(c);
        }

        // The component's object became active in the hierarchy (or the component was created active).
        internal static void Activated(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || !mb.live || mb.destroyed)
                return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.go.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Send(mb, "OnEnable");
            }
        }

        // The component's object became inactive in the hierarchy: OnDisable, and its coroutines stop.
        internal static void Deactivated(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null)
                return;
            foreach (Coroutine co in mb.coroutines)
                co.done = true;
            Disabled(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.live || b.destroyed || !b.go.activeInHierarchy)
                return;
            if (b.enabled)
                Activated(b);
            else
                Disabled(b as MonoBehaviour);
        }

        static void Disabled(MonoBehaviour mb)
        {
            if (mb != null && mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, time + delay));
        }

        static void RunDestroyQueue()
        {
            foreach (var entry in destroyQueue.ToArray())
            {
                if (entry.Value > time + 1e-4f)
                    continue;
                destroyQueue.Remove(entry);
                if (entry.Key)
                    DestroyNow(entry.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (go == null)
            {
                var comp = obj as Component;
                if (comp == null)
                {
                    obj.destroyed = true;   // a material or other asset: nothing in the scene holds it
                    return;
                }
                if (comp.go.activeInHierarchy)
                    Deactivated(comp);
                DestroyComponent(comp);
                comp.go.components.Remove(comp);
                return;
            }
            var active = new List<GameObject>();
            GameObject.CollectActive(go.transform, active);
            GameObject.ActiveChanged(active, new List<GameObject>());
            DestroyTree(go);
            Transform parent = go.transform.parent;
            if (parent != null)
                parent.children.Remove(go.transform);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray())
                DestroyComponent(c);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed)
                return;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                foreach (Coroutine co in mb.coroutines)
                    co.done = true;
                invokes.RemoveAll(i => i.owner == mb);
                if (mb.awoken)
                    Send(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        // ---- messages

        static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, null, false);
            if (m != null)
                Guard(() => m.Invoke(mb, null));
        }

        internal static void Guard(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                Debug.LogException(e);
            }
        }

        // The method Unity would call for a message: by name on the class or its bases, public or not; with a
        // value, one taking a parameter the value fits is preferred, else one without parameters.
        internal static MethodInfo FindMethod(Type type, string name, object value, bool hasValue)
        {
            var key = (type, name, value == null ? null : value.GetType(), hasValue);
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
                return found;
            MethodInfo none = null, one = null;
            for (Type t = type; t != null && one == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                        continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && none == null)
                        none = m;
                    else if (hasValue && ps.Length == 1 && one == null
                        && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                        one = m;
                }
            }
            found = one ?? none;
            methods[key] = found;
            return found;
        }

        // ---- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, methodName);
            owner.coroutines.Add(co);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        // Runs the routine to its next yield and notes what it waits for.
        static void Advance(Coroutine co)
        {
            co.frame = frameCount;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done)
                    break;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                        Finish(co);
                    continue;
                }
                object y = top.Current;
                var nested = y as IEnumerator;
                if (nested != null)
                {
                    co.stack.Push(nested);
                    continue;
                }
                var inner = y as Coroutine;
                if (inner != null && inner.done)
                    continue;
                co.waitFor = y;
                var wait = y as WaitForSeconds;
                if (wait != null)
                    co.waitUntil = time + wait.seconds;
                return;
            }
            Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            co.owner.coroutines.Remove(co);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed || !co.owner.go.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                object w = co.waitFor;
                bool ready;
                if (endOfFrame)
                    ready = w is WaitForEndOfFrame;
                else if (w is WaitForEndOfFrame)
                    ready = false;
                else if (w is WaitForSeconds)
                    ready = time >= co.waitUntil - 1e-4f;
                else if (w is WWW || w is AsyncOperation)
                    ready = IsDone(w);
                else if (w is Coroutine)
                    ready = ((Coroutine)w).done;
                else
                    ready = co.frame < frameCount;
                if (ready)
                    Advance(co);
            }
        }

        // ---- Invoke

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && i.method == method);
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.due > time + 1e-4f || !invokes.Contains(i))
                    continue;
                invokes.Remove(i);
                if (i.owner.destroyed)
                    continue;
                MethodInfo m = FindMethod(i.owner.GetType(), i.method, null, false);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else
                    Guard(() => m.Invoke(i.owner, null));
            }
        }
    }
}
