// Stand-in for Unity's player loop: frames, lifecycle messages, coroutines, Invoke, Destroy, scenes, input and log (host-facing).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every simulated frame advances time by a fixed 1/60 second, scaled by Time.timeScale. In
        /// Unity, frame time follows the real time each frame takes.
        /// </summary>
        internal const float FrameSeconds = 1f / 60f;
        private const double Epsilon = 1e-6;

        private sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
        }

        private sealed class DestroyEntry
        {
            public Object target;
            public double due;
        }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<DestroyEntry> destroys = new List<DestroyEntry>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> messageCache = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        private static Vector3 pendingMouse;
        private static bool pendingDown;
        private static string pendingScene;
        private static bool inFrame;
        private static bool buildingScene;
        private static double now;
        private static int frameCount;

        public static List<string> LogLines { get; } = new List<string>();

        public static bool QuitRequested { get; set; }

        public static IEnumerable<GameObject> AllGameObjects => objects.ToArray();

        internal static double Now => now;

        internal static string ActiveSceneName { get; private set; } = string.Empty;

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void LoadScene(string name)
        {
            // This stub loads a requested scene immediately when called outside a frame. Inside a
            // frame, it loads at the end of that frame. Unity always performs the load on the next
            // frame rather than immediately.
            if (inFrame)
            {
                pendingScene = name;
            }
            else
            {
                DoLoadScene(name);
            }
        }

        public static void SetMouse(Vector3 screenPos, bool down)
        {
            pendingMouse = screenPos;
            pendingDown = down;
        }

        public static void PressKey(KeyCode key)
        {
            pendingKeys.Add(key);
        }

        public static void SendApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", new object[] { paused });
        }

        public static void SendApplicationQuit()
        {
            Broadcast("OnApplicationQuit", new object[0]);
            PlayerPrefs.Save();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        public static void RunSeconds(float seconds)
        {
            RunFrames((int)Math.Ceiling(seconds / FrameSeconds - Epsilon));
        }

        public static void Frame()
        {
            inFrame = true;
            try
            {
                frameCount++;
                now += FrameSeconds * Time.timeScale;
                WWW.FinishPending();

                Input.currentMouse = pendingMouse;
                Input.currentDown = pendingDown;
                Input.keysUp.Clear();
                Input.keysUp.UnionWith(pendingKeys);
                pendingKeys.Clear();

                List<MonoBehaviour> behaviours = LiveBehaviours();
                foreach (MonoBehaviour mb in behaviours)
                {
                    if (IsRunning(mb) && !mb.started)
                    {
                        mb.started = true;
                        object result = CallMessage(mb, "Start", null);
                        if (result is IEnumerator routine)
                        {
                            StartCoroutine(mb, routine, null);
                        }
                    }
                }
                // This stub sends only Start and Update each frame. LateUpdate and FixedUpdate are
                // never called here, unlike Unity, which calls both during its player loop.
                foreach (MonoBehaviour mb in behaviours)
                {
                    if (IsRunning(mb) && mb.started)
                    {
                        CallMessage(mb, "Update", null);
                    }
                }

                RunCoroutines(false);
                RunInvokes();

                RunCoroutines(true);
                RunDestroys();
                if (pendingScene != null)
                {
                    string scene = pendingScene;
                    pendingScene = null;
                    DoLoadScene(scene);
                }
                Input.keysUp.Clear();
            }
            finally
            {
                inFrame = false;
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            pendingScene = null;
            buildingScene = false;
            ActiveSceneName = string.Empty;
            now = 0;
            frameCount = 0;
            pendingMouse = Vector3.zero;
            pendingDown = false;
            pendingKeys.Clear();
            Input.currentMouse = Vector3.zero;
            Input.currentDown = false;
            Input.keysUp.Clear();
            TouchScreenKeyboard.Current = null;
            Time.timeScale = 1f;
            Screen.Reset();
            Random.Reseed();
            LogLines.Clear();
            QuitRequested = false;
            PlayerPrefs.ResetCache();
            WWW.ResetPending();
        }

        // ---- objects and lifecycle ----

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour mb)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        private static bool IsRunning(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                if (buildingScene)
                {
                    return;
                }
                mb.awoken = true;
                CallMessage(mb, "Awake", null);
            }
            if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
            {
                CallMessage(mb, "OnEnable", null);
            }
        }

        internal static void SendLifecycle(MonoBehaviour mb, string message)
        {
            CallMessage(mb, message, null);
        }

        private static void Broadcast(string message, object[] args)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (!mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy)
                {
                    CallMessage(mb, message, args);
                }
            }
        }

        private static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            Stack<Transform> stack = new Stack<Transform>();
            stack.Push(root.transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                list.Add(t.gameObject);
                for (int i = t.children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.children[i]);
                }
            }
            return list;
        }

        internal static void ChangeHierarchy(GameObject root, Action change)
        {
            List<GameObject> subtree = Subtree(root);
            bool[] before = subtree.Select(g => g.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < subtree.Count; i++)
            {
                GameObject g = subtree[i];
                if (before[i] && !g.activeInHierarchy && !g.destroyed)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.awoken && mb.enabled && !mb.destroyed)
                        {
                            StopCoroutines(mb, null);
                            CallMessage(mb, "OnDisable", null);
                        }
                    }
                }
            }
            for (int i = 0; i < subtree.Count; i++)
            {
                GameObject g = subtree[i];
                if (!before[i] && g.activeInHierarchy)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && !mb.destroyed && g.activeInHierarchy)
                        {
                            AwakeAndEnable(mb);
                        }
                    }
                }
            }
        }

        internal static void ActivateNew(GameObject root)
        {
            foreach (GameObject g in Subtree(root))
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.destroyed && g.activeInHierarchy)
                    {
                        AwakeAndEnable(mb);
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            destroys.Add(new DestroyEntry { target = obj, due = now + delay });
        }

        private static void RunDestroys()
        {
            List<DestroyEntry> due = destroys.Where(d => d.due <= now + Epsilon).ToList();
            foreach (DestroyEntry d in due)
            {
                destroys.Remove(d);
            }
            foreach (DestroyEntry d in due)
            {
                DestroyNow(d.target);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> subtree = Subtree(go);
                foreach (GameObject g in subtree)
                {
                    if (g.activeInHierarchy)
                    {
                        foreach (Component c in g.components.ToArray())
                        {
                            if (c is MonoBehaviour mb && mb.awoken && mb.enabled && !mb.destroyed)
                            {
                                CallMessage(mb, "OnDisable", null);
                            }
                        }
                    }
                }
                foreach (GameObject g in subtree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                        {
                            CallMessage(mb, "OnDestroy", null);
                        }
                    }
                }
                foreach (GameObject g in subtree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                        if (c is MonoBehaviour mb)
                        {
                            StopCoroutines(mb, null);
                        }
                    }
                    objects.Remove(g);
                }
                go.transform.DetachForDestroy();
                return;
            }
            if (obj is Component comp && comp.gameObject != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + comp.name + "'. Destroy the GameObject instead.");
                    return;
                }
                if (comp is MonoBehaviour mb)
                {
                    if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy)
                    {
                        CallMessage(mb, "OnDisable", null);
                    }
                    if (mb.awoken)
                    {
                        CallMessage(mb, "OnDestroy", null);
                    }
                    StopCoroutines(mb, null);
                }
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        private static void DoLoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            ActiveSceneName = name;
            buildingScene = true;
            try
            {
                build();
            }
            catch (Exception e)
            {
                LogException(e);
            }
            finally
            {
                buildingScene = false;
            }
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed && go.activeInHierarchy)
                    {
                        AwakeAndEnable(mb);
                    }
                }
            }
        }

        // ---- messages by name ----

        private static MethodInfo[] FindMethods(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo[] found))
            {
                return found;
            }
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                    {
                        list.Add(m);
                    }
                }
            }
            found = list.ToArray();
            methodCache[(type, name)] = found;
            return found;
        }

        private static MethodInfo Pick(MethodInfo[] methods, object value, bool hasValue)
        {
            MethodInfo none = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
            MethodInfo one = methods.FirstOrDefault(m => m.GetParameters().Length == 1
                && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
            if (hasValue && value != null)
            {
                return one ?? none;
            }
            return none ?? one;
        }

        private static object CallMessage(MonoBehaviour mb, string message, object[] args)
        {
            int count = args == null ? 0 : args.Length;
            (Type, string, int) key = (mb.GetType(), message, count);
            if (!messageCache.TryGetValue(key, out MethodInfo m))
            {
                m = FindMethods(mb.GetType(), message).FirstOrDefault(x => x.GetParameters().Length == count);
                messageCache[key] = m;
            }
            if (m == null)
            {
                return null;
            }
            return SafeInvoke(mb, m, args);
        }

        internal static void SendTo(Component c, string methodName, object value)
        {
            if (!(c is MonoBehaviour mb) || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            MethodInfo m = Pick(FindMethods(mb.GetType(), methodName), value, true);
            // With the default options, Unity logs an error when no component has a matching
            // method. In this stub, a missing receiver is skipped silently.
            if (m == null)
            {
                return;
            }
            SafeInvoke(mb, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
        }

        private static object SafeInvoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                LogException(e);
            }
            return null;
        }

        // ---- coroutines and Invoke ----

        internal static IEnumerator CallForCoroutine(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo m = Pick(FindMethods(mb.GetType(), methodName), value, value != null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return SafeInvoke(mb, m, m.GetParameters().Length == 1 ? new object[] { value } : null) as IEnumerator;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (owner.destroyed || owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.methodName = methodName;
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in coroutines)
            {
                if (ReferenceEquals(co.owner, owner) && (methodName == null || co.methodName == methodName))
                {
                    co.done = true;
                }
            }
        }

        private static void Step(Coroutine co)
        {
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
                    LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingOn = current;
                co.yieldFrame = frameCount;
                if (current is WaitForSeconds wait)
                {
                    co.resumeTime = now + wait.seconds;
                }
                return;
            }
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waitingOn;
            if (w is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (w is Coroutine other)
            {
                return other.done;
            }
            if (co.yieldFrame >= frameCount)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return now + Epsilon >= co.resumeTime;
            }
            if (w is WWW www)
            {
                return www.isDone;
            }
            return true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.owner.destroyed)
                {
                    co.done = true;
                }
                if (!co.done && Ready(co, endOfFrame))
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(co => co.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = methodName, due = now + delay });
        }

        private static void RunInvokes()
        {
            List<InvokeEntry> due = invokes.Where(e => e.due <= now + Epsilon).OrderBy(e => e.due).ToList();
            foreach (InvokeEntry e in due)
            {
                invokes.Remove(e);
            }
            foreach (InvokeEntry e in due)
            {
                if (e.owner.destroyed)
                {
                    continue;
                }
                MethodInfo m = FindMethods(e.owner.GetType(), e.method).FirstOrDefault(x => x.GetParameters().Length == 0);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                    continue;
                }
                SafeInvoke(e.owner, m, null);
            }
        }

        // ---- log ----

        internal static void WriteLog(string line)
        {
            Console.WriteLine(line);
            LogLines.Add(line);
        }

        internal static void LogException(Exception e)
        {
            WriteLog("Exception: " + e.GetType().FullName + ": " + e.Message + Environment.NewLine + e.StackTrace);
        }
    }
}
