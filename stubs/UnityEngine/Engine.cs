/*
 * Stand-in for the Unity player loop. Engine is a stand-in addition (Unity has no such class): the
 * host calls Frame to run one frame, RegisterScene to give a scene's building code, Prefab to make
 * a prefab, and Reset between tests. It keeps the live objects and sends the life-cycle messages
 * (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) by reflection, runs coroutines, Invoke,
 * animators, 2D collision messages, deferred Destroy and scene loads, and keeps the log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Animator> animators = new List<Animator>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static int buildDepth;
        internal static int prefabDepth;

        static readonly List<GameObject> built = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        static readonly Dictionary<Collider2D, Vector2> lastPositions = new Dictionary<Collider2D, Vector2>();
        static string pendingScene;
        static bool sceneStarted;
        static bool remoteSettingsSent;
        static long nextSerial;

        /// <summary>Every line logged through Debug, in order.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Called with each log line as it is written (the host prints it).</summary>
        public static Action<string> LogSink;
        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; private set; }

        internal sealed class InvokeEntry
        {
            public readonly MonoBehaviour owner;
            public readonly string method;
            public float due;
            public readonly float repeat;
            public readonly int frame;

            public InvokeEntry(MonoBehaviour owner, string method, float due, float repeat)
            {
                this.owner = owner;
                this.method = method;
                this.due = due;
                this.repeat = repeat;
                frame = FrameCount;
            }
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
            SceneManager.buildOrder.Add(name);
        }

        /// <summary>Builds a prefab: objects made inside build belong to no scene.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            prefabDepth++;
            try
            {
                var root = new GameObject(name);
                build(root);
                return root;
            }
            finally
            {
                prefabDepth--;
            }
        }

        /// <summary>Runs one frame of the given length with this frame's touches and keys.</summary>
        public static void Frame(float deltaTime, Touch[] touches = null, KeyCode[] keys = null)
        {
            FrameCount++;
            Time.Advance(deltaTime);
            Input.SetFrame(touches, keys);
            if (pendingScene != null)
            {
                LoadNow();
            }
            for (int pass = 0; pass < 10; pass++)
            {
                var pending = behaviours.Where(b => b.enabledState && !b.started && !PendingDestroy(b)).ToList();
                if (pending.Count == 0)
                {
                    break;
                }
                foreach (var b in pending)
                {
                    if (b.enabledState && !b.started && !PendingDestroy(b))
                    {
                        b.started = true;
                        Send(b, "Start");
                    }
                }
            }
            foreach (var b in behaviours.ToArray())
            {
                if (b.enabledState && b.started && !PendingDestroy(b))
                {
                    Send(b, "Update");
                }
            }
            RunInvokes();
            RunCoroutines(false);
            RunAnimators(deltaTime);
            // Physics runs once per frame, after Update and the coroutines, with the frame's own
            // deltaTime. Unity steps physics at fixed intervals, before Update.
            RunPhysics(deltaTime);
            if (sceneStarted && !remoteSettingsSent)
            {
                remoteSettingsSent = true;
                RemoteSettings.Raise();
            }
            RunCoroutines(true);
            var queue = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var o in queue)
            {
                DestroyNow(o);
            }
            Input.SetFrame(null, null);
        }

        /// <summary>Sends a message such as OnApplicationPause to every live script.</summary>
        public static void SendToAll(string method, params object[] args)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    Send(b, method, args);
                }
            }
        }

        internal static void Quit()
        {
            SendToAll("OnApplicationQuit");
            QuitRequested = true;
        }

        /// <summary>Drops every object and all engine and stand-in state.</summary>
        public static void Reset()
        {
            foreach (var go in objects)
            {
                go.destroyed = true;
                foreach (var c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            animators.Clear();
            colliders.Clear();
            bodies.Clear();
            built.Clear();
            scenes.Clear();
            contacts.Clear();
            lastPositions.Clear();
            Log.Clear();
            LogSink = null;
            pendingScene = null;
            sceneStarted = false;
            remoteSettingsSent = false;
            buildDepth = 0;
            prefabDepth = 0;
            FrameCount = 0;
            QuitRequested = false;
            Time.Reset();
            Input.SetFrame(null, null);
            Input.mousePosition = Vector3.zero;
            Random.InitState(0);
            PlayerPrefs.Reset();
            Resources.Reset();
            SceneManager.Reset();
            RemoteSettings.Reset();
            Application.Reset();
            Standins.ResetAll();
        }

        internal static void WriteLog(string line)
        {
            Log.Add(line);
            LogSink?.Invoke(line);
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Debug.LogError(e.GetType().Name + ": " + e.Message);
        }

        internal static void Register(GameObject go)
        {
            go.serial = ++nextSerial;
            if (go.isPrefab)
            {
                return;
            }
            objects.Add(go);
            if (buildDepth > 0)
            {
                built.Add(go);
            }
        }

        internal static void Added(Component c)
        {
            if (c.gameObject.isPrefab)
            {
                return;
            }
            switch (c)
            {
                case MonoBehaviour mb:
                    mb.serial = ++nextSerial;
                    behaviours.Add(mb);
                    UpdateState(mb);
                    break;
                case Animator a:
                    animators.Add(a);
                    break;
                case Collider2D col:
                    colliders.Add(col);
                    break;
                case Rigidbody rb:
                    bodies.Add(rb);
                    break;
            }
        }

        /// <summary>Brings the scripts under go in line with its active state.</summary>
        internal static void Refresh(GameObject go)
        {
            if (go == null || go.isPrefab)
            {
                return;
            }
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    UpdateState(mb);
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void UpdateState(MonoBehaviour mb)
        {
            GameObject go = mb.gameObject;
            if (mb.destroyed || go.isPrefab || buildDepth > 0)
            {
                return;
            }
            if (go.activeInHierarchy && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            bool enable = !mb.destroyed && mb.enabled && go.activeInHierarchy;
            if (enable && !mb.enabledState)
            {
                mb.enabledState = true;
                Send(mb, "OnEnable");
            }
            else if (!enable && mb.enabledState)
            {
                mb.enabledState = false;
                Send(mb, "OnDisable");
            }
            if (!go.activeInHierarchy)
            {
                coroutines.RemoveAll(c => c.owner == mb);
            }
        }

        static bool PendingDestroy(Component c)
        {
            if (c.destroyPending)
            {
                return true;
            }
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                if (t.gameObject.destroyPending)
                {
                    return true;
                }
            }
            return false;
        }

        static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (!methods.TryGetValue(key, out var found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                }
                methods[key] = found;
            }
            return found;
        }

        /// <summary>Calls a message method by name, private ones included; exceptions are logged.</summary>
        internal static bool Send(object target, string name, params object[] args)
        {
            MethodInfo method = Find(target.GetType(), name, args.Length);
            if (method == null)
            {
                return false;
            }
            try
            {
                object result = method.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    StartCoroutine(mb, routine);
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
            return true;
        }

        /// <summary>Sends name to every script on go, as an animation event does.</summary>
        internal static void SendMessage(GameObject go, string name)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                Send(mb, name);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, root = routine };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.endOfFrame = false;
            co.waitFor = null;
            co.resumeTime = 0;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    moved = false;
                    co.stack.Clear();
                    break;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                co.resumeFrame = FrameCount + 1;
                switch (top.Current)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        co.resumeTime = Time.time + wait.seconds;
                        break;
                    case WaitForEndOfFrame _:
                        co.endOfFrame = true;
                        co.resumeFrame = FrameCount;
                        break;
                    case Coroutine other:
                        co.waitFor = other;
                        break;
                }
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || !coroutines.Contains(co))
                {
                    continue;
                }
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(co);
                    continue;
                }
                if (co.endOfFrame != endOfFrame || FrameCount < co.resumeFrame)
                {
                    continue;
                }
                if (co.waitFor != null && !co.waitFor.done)
                {
                    continue;
                }
                if (Time.time + 1e-5f < co.resumeTime)
                {
                    continue;
                }
                if (endOfFrame)
                {
                    co.resumeFrame = FrameCount + 1;
                }
                Step(co);
            }
        }

        static void RunInvokes()
        {
            foreach (var entry in invokes.ToArray())
            {
                if (!invokes.Contains(entry))
                {
                    continue;
                }
                if (entry.owner.destroyed)
                {
                    invokes.Remove(entry);
                    continue;
                }
                if (FrameCount <= entry.frame || Time.time + 1e-5f < entry.due)
                {
                    continue;
                }
                if (entry.repeat > 0)
                {
                    entry.due += entry.repeat;
                }
                else
                {
                    invokes.Remove(entry);
                }
                if (!Send(entry.owner, entry.method))
                {
                    Debug.LogError("Trying to Invoke method: " + entry.owner.GetType().Name + "." + entry.method + " couldn't be called.");
                }
            }
        }

        static void RunAnimators(float deltaTime)
        {
            foreach (var animator in animators.ToArray())
            {
                if (!animator.destroyed && animator.isActiveAndEnabled)
                {
                    animator.Advance(deltaTime);
                }
            }
        }

        static bool Live(Collider2D c)
        {
            return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy;
        }

        static void RunPhysics(float deltaTime)
        {
            foreach (var body in bodies)
            {
                if (!body.destroyed && body.gameObject.activeInHierarchy)
                {
                    // Bodies move only by their velocity, with no gravity or drag. In Unity a
                    // Rigidbody falls under gravity by default.
                    body.transform.position += body.velocity * deltaTime;
                }
            }
            var live = colliders.Where(Live).ToList();
            // Exit is sent when a pair stops overlapping or either collider is no longer live.
            // OnCollisionStay2D is never sent, while Unity sends it on each physics step of a
            // contact.
            foreach (var pair in contacts.ToArray())
            {
                if (!Live(pair.Item1) || !Live(pair.Item2) || !pair.Item1.Overlaps(pair.Item2))
                {
                    contacts.Remove(pair);
                    Collide(pair.Item1, pair.Item2, "OnCollisionExit2D");
                    Collide(pair.Item2, pair.Item1, "OnCollisionExit2D");
                }
            }
            var moved = new HashSet<Collider2D>();
            foreach (var c in live)
            {
                Vector2 now = c.transform.position;
                if (!lastPositions.TryGetValue(c, out var before) || before != now)
                {
                    moved.Add(c);
                }
                lastPositions[c] = now;
            }
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    var a = live[i];
                    var b = live[j];
                    // A contact starts when two live colliders overlap and at least one of them
                    // has moved since the last frame. No Rigidbody2D is needed here, while Unity
                    // sends collision messages only when one of the pair has a Rigidbody2D.
                    if ((moved.Contains(a) || moved.Contains(b)) && !contacts.Contains((a, b)) && !contacts.Contains((b, a)) && a.Overlaps(b))
                    {
                        contacts.Add((a, b));
                        Collide(a, b, "OnCollisionEnter2D");
                        Collide(b, a, "OnCollisionEnter2D");
                    }
                }
            }
            foreach (var gone in lastPositions.Keys.Where(c => c.destroyed).ToList())
            {
                lastPositions.Remove(gone);
            }
            colliders.RemoveAll(c => c.destroyed);
        }

        static void Collide(Collider2D self, Collider2D other, string message)
        {
            if (self.destroyed || self.gameObject.destroyed)
            {
                return;
            }
            var collision = new Collision2D(other);
            foreach (var mb in self.gameObject.GetComponents<MonoBehaviour>())
            {
                if (mb.isActiveAndEnabled)
                {
                    Send(mb, message, collision);
                }
            }
        }

        internal static void RequestLoad(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingScene = name;
        }

        static void LoadNow()
        {
            string name = pendingScene;
            pendingScene = null;
            Scene old = SceneManager.GetActiveScene();
            foreach (var root in objects.Where(o => o.transform.parent == null && !o.kept && !o.destroyed).ToList())
            {
                DestroyNow(root);
            }
            destroyQueue.RemoveAll(o => o.destroyed);
            if (old.IsValid())
            {
                SceneManager.RaiseUnloaded(old);
            }
            built.Clear();
            buildDepth++;
            try
            {
                scenes[name]();
            }
            catch (Exception e)
            {
                LogException(e);
            }
            finally
            {
                buildDepth--;
            }
            var scene = new Scene(name, SceneManager.buildOrder.IndexOf(name));
            SceneManager.SetActive(old, scene);
            foreach (var go in built.ToArray())
            {
                if (go.transform.parent == null)
                {
                    Refresh(go);
                }
            }
            built.Clear();
            sceneStarted = true;
        }

        internal static void DestroyNow(Object target)
        {
            if (target.destroyed)
            {
                return;
            }
            if (target is GameObject go)
            {
                var tree = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
                var scripts = tree.SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList();
                foreach (var mb in scripts)
                {
                    if (mb.enabledState)
                    {
                        mb.enabledState = false;
                        Send(mb, "OnDisable");
                    }
                }
                foreach (var mb in scripts)
                {
                    if (mb.awoken)
                    {
                        Send(mb, "OnDestroy");
                    }
                }
                foreach (var g in tree)
                {
                    g.destroyed = true;
                    foreach (var c in g.components)
                    {
                        Forget(c);
                    }
                    objects.Remove(g);
                }
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                }
            }
            else if (target is Component component)
            {
                if (component is MonoBehaviour mb)
                {
                    if (mb.enabledState)
                    {
                        mb.enabledState = false;
                        Send(mb, "OnDisable");
                    }
                    if (mb.awoken)
                    {
                        Send(mb, "OnDestroy");
                    }
                }
                Forget(component);
                component.gameObject.components.Remove(component);
            }
            else
            {
                target.destroyed = true;
            }
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                coroutines.RemoveAll(co => co.owner == mb);
                invokes.RemoveAll(i => i.owner == mb);
            }
            else if (c is Animator a)
            {
                animators.Remove(a);
            }
            else if (c is Rigidbody rb)
            {
                bodies.Remove(rb);
            }
        }
    }
}
