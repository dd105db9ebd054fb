// Unity's part at run time: starts the game as a fresh process would, performs typed commands and prints the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

public static class GameHost
{
    public const int FramesPerCommand = 30;

    // The game's static values as a fresh process has them, taken before anything runs.
    static readonly List<KeyValuePair<FieldInfo, object>> snapshot = TakeSnapshot();
    static bool quitSent;

    public static void Start(bool offline = false, NorvitiaPlatform.PlatformType platform = NorvitiaPlatform.PlatformType.GooglePlay)
    {
        Engine.Reset();
        RestoreSnapshot();
        NorvitiaPlatform.platformType = platform;
        quitSent = false;
        Application.internetReachability = offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        Scenes.Register();
        Engine.LoadScene("SceneLoad");
        Engine.RunSeconds(3f);
    }

    public static string Run(string command)
    {
        string line = (command ?? string.Empty).Trim();
        int space = line.IndexOf(' ');
        string verb = space < 0 ? line : line.Substring(0, space);
        string arg = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
        string result;
        try
        {
            switch (verb)
            {
                case "":
                    return string.Empty;
                case "quit":
                    Quit();
                    return string.Empty;
                case "show":
                    result = Show();
                    break;
                case "tap":
                    result = Tap(arg);
                    break;
                case "click":
                    result = Click(arg);
                    break;
                case "press":
                    result = Press(arg);
                    break;
                case "key":
                    KeyCode key;
                    if (!Enum.TryParse(arg, true, out key) || key == KeyCode.None)
                    {
                        return "error: unknown key " + arg;
                    }
                    Engine.PressKey(key);
                    result = string.Empty;
                    break;
                case "type":
                    result = TypeText(arg);
                    break;
                case "drag":
                    result = Drag(arg);
                    break;
                case "pinch":
                    result = Pinch(arg);
                    break;
                case "pause":
                    Engine.SendApplicationPause(true);
                    result = string.Empty;
                    break;
                case "resume":
                    Engine.SendApplicationPause(false);
                    result = string.Empty;
                    break;
                case "cloud":
                    result = Cloud(arg);
                    break;
                case "slide":
                    result = Slide(arg);
                    break;
                case "resize":
                    result = Resize(arg);
                    break;
                case "wait":
                    Engine.RunSeconds(float.Parse(arg, CultureInfo.InvariantCulture));
                    result = string.Empty;
                    break;
                default:
                    return "error: unknown command " + verb;
            }
        }
        catch (Exception e)
        {
            result = "error: " + e.Message;
        }
        Engine.RunFrames(FramesPerCommand);
        return result;
    }

    // OnApplicationQuit, once, as when the player closes the game.
    public static void Quit()
    {
        if (!quitSent)
        {
            quitSent = true;
            Engine.SendApplicationQuit();
        }
    }

    // The screen: active panels, then text meshes and sprites from top to bottom, left to right.
    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        List<Transform> hiddenPanels = new List<Transform>();
        List<string> shown = new List<string>();
        UnityEngine.Object main = UnityEngine.Object.FindObjectOfType(typeof(SceneMain));
        if (main != null)
        {
            foreach (FieldInfo f in typeof(SceneMain).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Transform panel = f.FieldType == typeof(Transform) && f.Name.StartsWith("TransformPanel") ? (Transform)f.GetValue(main) : null;
                if (panel == null)
                {
                    continue;
                }
                if (panel.gameObject.activeInHierarchy && OnScreen(panel.position))
                {
                    shown.Add(panel.name);
                }
                else
                {
                    hiddenPanels.Add(panel);
                }
            }
        }
        sb.Append("panels: ").Append(string.Join(", ", shown)).Append('\n');

        // Each item is named by its object; a name shown more than once is prefixed with the parent's name.
        List<GameObject> objects = Engine.AllGameObjects
            .Where(go => go.activeInHierarchy && !InsideAny(go.transform, hiddenPanels)
                && ((go.GetComponent<tk2dTextMesh>() != null && go.GetComponent<tk2dTextMesh>().enabled) || (go.GetComponent<tk2dBaseSprite>() != null && go.GetComponent<tk2dBaseSprite>().enabled)))
            .OrderByDescending(go => go.transform.position.y).ThenBy(go => go.transform.position.x)
            .ToList();
        HashSet<string> repeated = new HashSet<string>(objects.GroupBy(go => go.name).Where(g => g.Count() > 1).Select(g => g.Key));
        foreach (GameObject go in objects)
        {
            string name = repeated.Contains(go.name) && go.transform.parent != null ? go.transform.parent.name + "/" + go.name : go.name;
            tk2dTextMesh text = go.GetComponent<tk2dTextMesh>();
            if (text != null && text.enabled)
            {
                sb.Append("text ").Append(name).Append(": ").Append(text.CommittedText.Replace("\r", string.Empty).Replace("\n", "\\n")).Append('\n');
            }
            tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
            if (sprite != null && sprite.enabled)
            {
                Color c = sprite.color;
                sb.Append(string.Format(CultureInfo.InvariantCulture, "sprite {0}: {1} {2:0.00},{3:0.00},{4:0.00},{5:0.00}",
                    name, sprite.CurrentSprite.name ?? "-", c.r, c.g, c.b, c.a)).Append('\n');
            }
        }
        return sb.ToString().TrimEnd('\n');
    }

    // ---- commands ----

    // A touch on the object's screen point (its collider's centre when it has one): down for a frame, then up.
    static string Tap(string spec)
    {
        GameObject go = Find(spec);
        Vector3 screen = ScreenPoint(go);
        Engine.SetMouse(screen, true);
        Engine.Frame();
        Engine.SetMouse(screen, false);
        return string.Format(CultureInfo.InvariantCulture, "tapped {0} at {1:0},{2:0}", go.name, screen.x, screen.y);
    }

    // What tk2d does when the object's button is clicked (the mouse over it, not pressed).
    static string Click(string spec)
    {
        GameObject go = Find(spec);
        tk2dUIItem item = go.GetComponent<tk2dUIItem>() ?? go.GetComponentInChildren<tk2dUIItem>();
        if (item == null)
        {
            throw new InvalidOperationException(go.name + " has no tk2dUIItem");
        }
        Engine.SetMouse(ScreenPoint(go), false);
        Guard(item.SimulateClick);
        return "clicked " + go.name;
    }

    // The iCloud plugin's message when keys change in the cloud store: keyValueStoreDidChangeEvent to the
    // scene's NorvitiaiCloudEvents object, with the changed keys.
    static string Cloud(string keys)
    {
        GameObject go = Find("NorvitiaiCloudEvents");
        go.SendMessage("keyValueStoreDidChangeEvent", keys.Split(' ', StringSplitOptions.RemoveEmptyEntries).Cast<object>().ToList());
        return "cloud keys changed: " + keys;
    }

    // The message a tk2d button sends: the method (any access) on the first active component of that type, else any.
    static string Press(string arg)
    {
        int dot = arg.LastIndexOf('.');
        if (dot <= 0)
        {
            throw new ArgumentException("press <Component>.<Method>");
        }
        string typeName = arg.Substring(0, dot);
        string methodName = arg.Substring(dot + 1);
        Component target = null;
        foreach (bool activeOnly in new[] { true, false })
        {
            foreach (GameObject go in Engine.AllGameObjects)
            {
                if (target == null && (!activeOnly || go.activeInHierarchy))
                {
                    target = go.GetComponentsInChildren<Component>(true).FirstOrDefault(c => c.gameObject == go && c.GetType().Name == typeName);
                }
            }
        }
        if (target == null)
        {
            throw new InvalidOperationException("no component " + typeName);
        }
        MethodInfo method = null;
        for (System.Type t = target.GetType(); t != null && method == null; t = t.BaseType)
        {
            method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().All(p => p.IsOptional));
        }
        if (method == null)
        {
            throw new InvalidOperationException("no method " + typeName + "." + methodName);
        }
        object[] args = method.GetParameters().Select(p => p.DefaultValue).ToArray();
        Guard(() => method.Invoke(target, args));
        return "pressed " + typeName + "." + methodName;
    }

    // slide <object> <value>: the player drags that tk2d scrollbar to value (0 to 1); the scrollbar raises OnScroll.
    static string Slide(string arg)
    {
        int space = arg.LastIndexOf(' ');
        GameObject go = Find(arg.Substring(0, Math.Max(space, 0)));
        tk2dUIScrollbar bar = go.GetComponent<tk2dUIScrollbar>() ?? throw new InvalidOperationException(go.name + " has no tk2dUIScrollbar");
        float value = float.Parse(arg.Substring(space + 1), CultureInfo.InvariantCulture);
        Guard(() => bar.Value = value);
        return "slid " + go.name + " to " + bar.Value.ToString(CultureInfo.InvariantCulture);
    }

    // resize <width> <height>: the window takes that size; the game's own UpdateResize is empty, so the host calls its
    // window hook SceneMain.ResizedWindow(false) as the player's platform would.
    static string Resize(string arg)
    {
        string[] parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Screen.SetResolution(int.Parse(parts[0], CultureInfo.InvariantCulture), int.Parse(parts[1], CultureInfo.InvariantCulture), Screen.fullScreen);
        SceneMain main = (SceneMain)UnityEngine.Object.FindObjectOfType(typeof(SceneMain)) ?? throw new InvalidOperationException("no SceneMain");
        Guard(() => main.ResizedWindow(false));
        return "resized to " + Screen.width + "x" + Screen.height;
    }

    // Types into the open keyboard, then closes it (done) a frame later.
    static string TypeText(string text)
    {
        TouchScreenKeyboard keyboard = TouchScreenKeyboard.Current;
        if (keyboard == null || keyboard.done)
        {
            throw new InvalidOperationException("no keyboard open");
        }
        keyboard.text = text;
        Engine.Frame();
        keyboard.done = true;
        return "typed " + text;
    }

    // drag <dx> <dy> [<object>]: a touch that moves from the screen centre (or the object) by dx, dy: FingerGestures'
    // OnDrag started, moved (at most 10 pixels a frame, as a finger moves) and ended, one a frame, with the touch held
    // down until the last.
    static string Drag(string arg)
    {
        string[] parts = arg.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        Vector2 delta = new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
        Vector2 start = parts.Length > 2 ? (Vector2)ScreenPoint(Find(parts[2])) : new Vector2(Screen.width / 2f, Screen.height / 2f);
        SendGesture("OnDrag", new DragGesture { Position = start, DeltaMove = Vector2.zero, State = GestureRecognitionState.Started }, true);
        int steps = Math.Max(1, (int)Math.Ceiling(delta.magnitude / 10f));
        for (int i = 1; i <= steps; i++)
        {
            SendGesture("OnDrag", new DragGesture { Position = start + delta * i / steps, DeltaMove = delta / steps, State = GestureRecognitionState.InProgress }, true);
        }
        SendGesture("OnDrag", new DragGesture { Position = start + delta, DeltaMove = Vector2.zero, State = GestureRecognitionState.Ended }, false);
        return "dragged " + arg;
    }

    // pinch <delta>: two fingers at the screen centre: FingerGestures' OnPinch started, moved and ended, one a frame.
    static string Pinch(string arg)
    {
        float delta = float.Parse(arg, CultureInfo.InvariantCulture);
        Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        SendGesture("OnPinch", new PinchGesture { Position = centre, Delta = 0, State = GestureRecognitionState.Started }, true);
        SendGesture("OnPinch", new PinchGesture { Position = centre, Delta = delta, State = GestureRecognitionState.InProgress }, true);
        SendGesture("OnPinch", new PinchGesture { Position = centre, Delta = 0, State = GestureRecognitionState.Ended }, false);
        return "pinched " + arg;
    }

    // FingerGestures sends its messages to the objects its recognizers sit on; the touch (mouse) follows the gesture.
    static void SendGesture(string message, Gesture gesture, bool touching)
    {
        Engine.SetMouse(new Vector3(gesture.Position.x, gesture.Position.y, 0), touching);
        foreach (GameObject go in Engine.AllGameObjects)
        {
            if (go.activeInHierarchy && go.GetComponent<DragRecognizer>() != null)
            {
                go.SendMessage(message, gesture);
            }
        }
        Engine.Frame();
    }

    // ---- helpers ----

    // <name> or <name>#<n>: the n-th (from 1) active object of that name, top to bottom then left to right.
    static GameObject Find(string spec)
    {
        string name = spec;
        int index = 1;
        int hash = spec.LastIndexOf('#');
        if (hash > 0 && int.TryParse(spec.Substring(hash + 1), out int n))
        {
            name = spec.Substring(0, hash);
            index = n;
        }
        List<GameObject> found = Engine.AllGameObjects
            .Where(g => g.activeInHierarchy && g.name == name)
            .OrderByDescending(g => g.transform.position.y).ThenBy(g => g.transform.position.x)
            .ToList();
        if (found.Count == 0)
        {
            throw new InvalidOperationException("no active object " + name);
        }
        if (index < 1 || index > found.Count)
        {
            throw new InvalidOperationException(found.Count + " active objects named " + name);
        }
        return found[index - 1];
    }

    static Vector3 ScreenPoint(GameObject go)
    {
        Collider collider = go.GetComponent<Collider>();
        Vector3 world = collider != null ? collider.bounds.center : go.transform.position;
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        return new Vector3(screen.x, screen.y, 0);
    }

    static bool OnScreen(Vector3 world)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        return screen.x >= -1 && screen.x <= Screen.width + 1 && screen.y >= -1 && screen.y <= Screen.height + 1;
    }

    static bool InsideAny(Transform t, List<Transform> panels)
    {
        for (Transform p = t; p != null; p = p.parent)
        {
            if (panels.Contains(p))
            {
                return true;
            }
        }
        return false;
    }

    // A game exception raised by the host's own call is logged, as the engine logs the ones it calls.
    static void Guard(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
            Debug.Log("Exception: " + inner.GetType().FullName + ": " + inner.Message + Environment.NewLine + inner.StackTrace);
        }
    }

    // ---- a fresh process: every static field of the game and the stand-ins back to its first value ----

    // The types of the game and the stand-ins that can hold static values.
    static IEnumerable<System.Type> GameTypes()
    {
        return new[] { typeof(SceneMain).Assembly, typeof(GameObject).Assembly }
            .SelectMany(assembly => assembly.GetTypes())
            .Where(t => !t.ContainsGenericParameters);
    }

    static IEnumerable<FieldInfo> StaticFields()
    {
        foreach (System.Type t in GameTypes())
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsLiteral && !f.IsInitOnly)
                {
                    yield return f;
                }
            }
        }
    }

    static List<KeyValuePair<FieldInfo, object>> TakeSnapshot()
    {
        foreach (System.Type t in GameTypes())
        {
            RuntimeHelpers.RunClassConstructor(t.TypeHandle);
        }
        List<KeyValuePair<FieldInfo, object>> list = new List<KeyValuePair<FieldInfo, object>>();
        foreach (FieldInfo f in StaticFields())
        {
            object value = f.GetValue(null);
            list.Add(new KeyValuePair<FieldInfo, object>(f, value is Array a ? a.Clone() : value));
        }
        return list;
    }

    static void RestoreSnapshot()
    {
        foreach (KeyValuePair<FieldInfo, object> entry in snapshot)
        {
            object value = entry.Value;
            if (value is Array a)
            {
                value = a.Clone();
            }
            else if (value is IEnumerable && !(value is string) && value.GetType().GetConstructor(System.Type.EmptyTypes) != null)
            {
                value = Activator.CreateInstance(value.GetType());
            }
            entry.Key.SetValue(null, value);
        }
    }
}
