// The host's part: loads a scene builder from src/Start/, runs frames and reads console commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// `start [--asset-tool] [visualspecbuilder://load?...]`: loads the scene, then runs one command
    /// a line from standard input, each followed by a frame, until quit or the end of input.
    /// </summary>
    public static int Main(string[] args)
    {
        Host.CaptureConsole();
        // "--asset-tool" anywhere in args selects the second scene, and no other argument is read
        // here. The text that Load and Execute return is dropped here, but the capture writer
        // passes every write on to the real console, so the terminal still shows it.
        Host.Load(args.Contains("--asset-tool") ? "AssetToolScene" : "MainScene");
        string line;
        // Ended is tested before ReadLine, so after a quit command the loop stops at once instead
        // of blocking for one more line.
        while (!Host.Ended && (line = Console.ReadLine()) != null)
            Host.Execute(line);
        // Input ended without quit: pending work is let finish before quitting.
        if (!Host.Ended)
        {
            EngineHost.RunUntilIdle();
            Application.Quit();
        }
        // Always 0, even after failed commands, because Execute prints errors instead of throwing.
        return 0;
    }
}

/// <summary>
/// The player loop and the console commands, callable from tests: Load builds a scene, Execute runs
/// one command line; both return what was printed meanwhile (Debug.Log lines included).
/// </summary>
public static class Host
{
    static CaptureWriter capture;

    public static bool Ended => EngineHost.QuitRequested;

    public static void CaptureConsole()
    {
        // Makes the call idempotent: a second call would wrap the capture writer in another one
        // and move Console.Out away from the writer Captured uses.
        if (capture != null) return;
        capture = new CaptureWriter(Console.Out);
        Console.SetOut(capture);
    }

    /// <summary>Loads the scene of the builder class named (src/Start/), then runs frames until idle.</summary>
    public static string Load(string builderName)
    {
        return Captured(() =>
        {
            // FindType matches the full name first, then the simple name. The method must be
            // public, static and parameterless. A missing type or method gives an empty scene
            // rather than an error.
            var build = FindType(builderName)?.GetMethod("Build", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
            if (build == null) Console.WriteLine($"no scene builder {builderName}: empty scene");
            // CreateDelegate binds Build to Action, so Build must return void or this throws.
            EngineHost.LoadScene(builderName, build == null ? (Action)(() => { }) : (Action)Delegate.CreateDelegate(typeof(Action), build));
            EngineHost.RunUntilIdle();
        });
    }

    public static string Execute(string line)
    {
        return Captured(() =>
        {
            // Trim matters: the set case takes Substring(3) of this text, and the comment test
            // uses StartsWith. Methods run through reflection wrap their failure in
            // TargetInvocationException, so the inner exception is printed in full with its stack
            // trace; other errors print only their message. A missing argument, such as "get"
            // alone, surfaces as an index-out-of-range message.
            try { Run(line.Trim()); }
            catch (TargetInvocationException e) { Console.WriteLine("error: " + (e.InnerException ?? e)); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        });
    }

    /// <summary>
    /// Begin and End nest through a depth counter. If a command calls Host.Load, the inner End
    /// returns everything written since the outer Begin, not only its own part, and only the outer
    /// End clears the kept text.
    /// </summary>
    static string Captured(Action action)
    {
        CaptureConsole();
        capture.Begin();
        try { action(); }
        finally { Console.Out.Flush(); }
        return capture.End();
    }

    static void Run(string line)
    {
        // Blank and # lines return here, so they take no frame.
        if (line.Length == 0 || line.StartsWith("#")) return;
        var words = Split(line);
        string command = words[0];
        switch (command)
        {
            case "call":
                Call(words[1], words.Skip(2).ToArray());
                break;
            case "press":
                Press(words[1], words.Length > 2 ? int.Parse(words[2], CultureInfo.InvariantCulture) : 0);
                break;
            case "set":
                // Takes the raw rest of the line instead of Split's words, so runs of spaces
                // inside the value survive, and Unquote then strips only one surrounding pair.
                // Example: set Panel.title  "a  b" gives the path Panel.title and the value "a  b"
                // with both spaces.
                string rest = line.Substring(3).Trim();
                int space = rest.IndexOf(' ');
                Set(space < 0 ? rest : rest.Substring(0, space), space < 0 ? "" : Unquote(rest.Substring(space + 1).Trim()));
                break;
            case "get":
                Console.WriteLine(Describe(Resolve(words[1])));
                // get, wait and quit return before the frame at the end; every other command is
                // followed by exactly one frame.
                return;
            case "key":
                // Key names parse case-insensitively, so "key return" gives KeyCode.Return.
                InputSimulation.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                break;
            case "mouse":
                // The mouse moves first, and the optional third number is the button index clicked
                // at the new position.
                InputSimulation.SetMousePosition(new Vector3(Number(words[1]), Number(words[2]), 0f));
                if (words.Length > 3) InputSimulation.Click(int.Parse(words[3], CultureInfo.InvariantCulture));
                break;
            case "scroll":
                InputSimulation.Scroll(Number(words[1]));
                break;
            case "wait":
                // With a number, runs that many seconds of frames. Without one, runs until idle
                // and reports the remaining work when RunUntilIdle returns false.
                if (words.Length > 1) EngineHost.RunFor(Number(words[1]));
                else if (!EngineHost.RunUntilIdle()) Console.WriteLine("still pending: " + EngineHost.PendingWork);
                return;
            case "quit":
                Application.Quit();
                return;
            default:
                throw new ArgumentException("unknown command " + command);
        }
        // Lets Update methods and UI reactions see the command's change before the next line is
        // read.
        EngineHost.Frame();
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same under any system locale, while "0,5" fails.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>Words split on spaces; double quotes keep spaces in one word.</summary>
    static string[] Split(string line)
    {
        var words = new List<string>();
        var word = new StringBuilder();
        bool quoted = false, any = false;
        // Example: call A.B "x y" z gives ["call", "A.B", "x y", "z"]. A quote only toggles the
        // mode, so a"b c"d gives the single word "ab cd". An empty "" still gives an empty word
        // because the quote sets any. An unclosed quote keeps the rest of the line in one word.
        foreach (char c in line)
        {
            if (c == '"') { quoted = !quoted; any = true; }
            else if (c == ' ' && !quoted)
            {
                if (any) words.Add(word.ToString());
                word.Clear();
                any = false;
            }
            else { word.Append(c); any = true; }
        }
        if (any) words.Add(word.ToString());
        return words.ToArray();
    }

    static string Unquote(string text) =>
        text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;

    // press <object name> [n]: the user's click on the n-th active object of that name, in scene
    // order: its Button, else its Toggle, else its pointer-click handlers; not if the user can't
    // click it: not interactable (its own flag or a canvas group above it), its Button or Toggle
    // disabled, or under a canvas group that blocks no raycasts.
    static void Press(string name, int n)
    {
        var named = Shown(name);
        // n defaults to 0, the first match. It counts in hierarchy order as Shown returns them.
        if (n >= named.Count) throw new ArgumentException($"no active object {name} [{n}] ({named.Count} found)");
        var target = named[n];
        var selectable = target.GetComponent<Selectable>();
        // && binds tighter than ||: the Selectable test applies only when the object has one,
        // while the canvas-group test applies to every target.
        if (selectable != null && (!selectable.enabled || !selectable.IsInteractable()) || !CanvasGroup.Allows(target.transform, g => g.blocksRaycasts))
        {
            Console.WriteLine(name + " is not interactable");
            return;
        }
        // "&& button" uses UnityEngine.Object's bool conversion, which is false for a destroyed
        // component. Button takes precedence over Toggle, so an object with both only gets
        // onClick.
        if (target.GetComponent<Button>() is Button button && button) button.onClick.Invoke();
        else if (target.GetComponent<Toggle>() is Toggle toggle && toggle) toggle.isOn = !toggle.isOn;
        else
        {
            var handlers = target.GetComponents<UnityEngine.EventSystems.IPointerClickHandler>();
            if (handlers.Length == 0) throw new ArgumentException(name + " has no button, toggle or click handler");
            foreach (var handler in handlers)
                handler.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
        }
    }

    /// <summary>The active objects of that name, in scene order (as press counts them).</summary>
    public static List<GameObject> Shown(string name)
    {
        // FindObjectsOfType returns only active objects. The set makes membership tests cheap, and
        // the walk from the roots gives hierarchy order, which FindObjectsOfType does not promise.
        var active = Object.FindObjectsOfType<GameObject>();
        var live = new HashSet<GameObject>(active);
        var named = new List<GameObject>();
        void Visit(Transform t)
        {
            // Stops the walk at an object missing from the active set, so the children of an
            // inactive object are never visited.
            if (!live.Contains(t.gameObject)) return;
            if (t.gameObject.name == name) named.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++) Visit(t.GetChild(i));
        }
        foreach (var root in active.Where(o => o.transform.parent == null)) Visit(root.transform);
        return named;
    }

    // call <Type>.<Method> [args]: a public method of the scene's object of that type (or a static one,
    // or of the object a path reaches as get takes it), as a button wired to it calls it; a returned
    // task runs on in the frames.
    static void Call(string path, string[] args)
    {
        // Splits at the last dot, so Type.Method and Type.field.Method both work. A path without a
        // dot makes Substring(0, -1) throw, which is printed as an error.
        int dot = path.LastIndexOf('.');
        var type = FindType(path.Substring(0, dot));
        object target = null;
        if (type == null)
        {
            // A path that is not a type name is resolved as get resolves it. When that gives a
            // Type, target stays null, and an instance method is then called on the scene's object
            // of that type.
            target = Resolve(path.Substring(0, dot)) ?? throw new ArgumentException(path.Substring(0, dot) + " is null");
            type = target as Type ?? target.GetType();
            if (target is Type) target = null;
        }
        string name = path.Substring(dot + 1);
        // Overloads are tried in reflection order, not matched by argument type. The first method
        // whose parameters beyond the given count are all optional wins. Example: Foo(int a, int b
        // = 2) called with one argument gets b = 2.
        var method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .Where(m => m.Name == name && !m.ContainsGenericParameters)
            .FirstOrDefault(m => args.Length <= m.GetParameters().Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional))
            ?? throw new ArgumentException("no method " + path + " taking " + args.Length + " arguments");
        var parameters = method.GetParameters();
        var values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
            values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
        // Static methods get null. Instance methods get the target reached through the path, else
        // the scene's object of the method's type.
        object result = method.Invoke(method.IsStatic ? null : target ?? SceneObject(type), values);
        // The task is not awaited: the command returns, and later frames carry it on. Only a
        // failure is reported, through Debug.LogException, and a task's result is never printed.
        if (result is Task task) task.ContinueWith(t => Debug.LogException(t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
        else if (method.ReturnType != typeof(void)) Console.WriteLine(Describe(result));
    }

    // set <Type>.<field>[.<member>...] <value>: assigned as the user would change it, raising the widget's events.
    static void Set(string path, string text)
    {
        // Three tries in order: the path ends at a widget; it ends at an input field's text, which
        // is typed in rather than assigned; or its last member is a widget. Example: set
        // LoginPanel.user hello and set LoginPanel.user.text hello both type into the user field.
        // Anything else is a plain field or property assignment that raises no widget events.
        var (owner, member) = ResolveOwner(path);
        if (member == null ? SetWidget(owner, text)
            : (owner is TMP_InputField || owner is InputField) && member == "text" ? SetWidget(owner, text)
            : SetWidget(Get(owner, member), text)) return;
        if (member == null) throw new ArgumentException(path + " is not a widget");
        var info = Member(owner is Type ? (Type)owner : owner.GetType(), member);
        object target = owner is Type ? null : owner;
        if (info is FieldInfo field) field.SetValue(target, Convert(text, field.FieldType));
        else ((PropertyInfo)info).SetValue(target, Convert(text, ((PropertyInfo)info).PropertyType));
    }

    // Typing into a field: focus, the text (onValueChanged), end of editing (onEndEdit).
    static bool SetWidget(object widget, string text)
    {
        switch (widget)
        {
            case TMP_InputField tmp:
                tmp.ActivateInputField();
                tmp.text = text;
                tmp.DeactivateInputField();
                return true;
            case InputField input:
                input.ActivateInputField();
                input.text = text;
                input.DeactivateInputField();
                return true;
            case Toggle toggle:
                // bool.Parse accepts "true" or "False" in any case, but not "1".
                toggle.isOn = bool.Parse(text);
                return true;
            case Slider slider:
                slider.value = Number(text);
                return true;
            case TMP_Dropdown dropdown:
                // Matches an option's text first, then falls back to an index. Example: with
                // options ["Low", "High"], both "High" and "1" select index 1.
                int index = dropdown.options.FindIndex(o => o.text == text);
                dropdown.value = index >= 0 ? index : int.Parse(text, CultureInfo.InvariantCulture);
                return true;
        }
        return false;
    }

    static object Resolve(string path)
    {
        var (owner, member) = ResolveOwner(path);
        return member == null ? owner : Get(owner, member);
    }

    // The object holding the path's last member (a Type for static members), and that member's name.
    static (object, string) ResolveOwner(string path)
    {
        // Tries the longest prefix first, so namespaced types work. Example:
        // UI.LoginPanel.user.text tries the whole path, then UI.LoginPanel.user, then
        // UI.LoginPanel, which is a type, so n = 2. The loop below then reads user, and the result
        // is (user, "text").
        var parts = path.Split('.');
        Type type = null;
        int n = parts.Length;
        for (int i = parts.Length; i > 0 && type == null; i--)
        {
            type = FindType(string.Join(".", parts, 0, i));
            n = i;
        }
        if (type == null) throw new ArgumentException("no type in " + path);
        // Engine objects are fetched from the scene; any other type stays a Type so that its
        // static members can be read.
        object owner = typeof(Object).IsAssignableFrom(type) ? SceneObject(type) : type;
        if (n == parts.Length) return (owner, null);
        for (int i = n; i < parts.Length - 1; i++)
            owner = Get(owner, parts[i]) ?? throw new ArgumentException(string.Join(".", parts, 0, i + 1) + " is null");
        return (owner, parts[parts.Length - 1]);
    }

    static object Get(object owner, string name)
    {
        // Only IList is indexable: a numeric part such as Panel.items.0 gives element 0, and an
        // index out of range throws.
        if (owner is IList list && int.TryParse(name, out int index)) return list[index];
        var info = Member(owner is Type ? (Type)owner : owner.GetType(), name);
        object target = owner is Type ? null : owner;
        return info is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)info).GetValue(target);
    }

    static MemberInfo Member(Type type, string name)
    {
        // DeclaredOnly on each class while walking up the base types finds private members of base
        // classes, which a single lookup with NonPublic does not return. At each level a field
        // wins over a property, and the nearest class wins overall.
        const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
        for (var t = type; t != null; t = t.BaseType)
        {
            var member = (MemberInfo)t.GetField(name, flags) ?? t.GetProperty(name, flags);
            if (member != null) return member;
        }
        throw new ArgumentException(type.Name + " has no " + name);
    }

    // An active one first, else any live one (an inactive panel).
    static Object SceneObject(Type type) =>
        Object.FindObjectOfType(type) ?? Resources.FindObjectsOfTypeAll<Object>().FirstOrDefault(type.IsInstanceOfType)
        ?? throw new ArgumentException("no " + type.Name + " in the scene");

    // A widget's value, a label's text, an object's name, a list's items one a line.
    static string Describe(object value)
    {
        // The order of cases matters. Destroyed objects print null before any widget case. Widgets
        // come before the generic name case. string comes before IEnumerable, because a string is
        // enumerable, and IFormattable also comes before IEnumerable. Nested lists are described
        // recursively, one item a line.
        switch (value)
        {
            case null: return "null";
            case string s: return s;
            case Object o when !o: return "null";
            case TMP_InputField tmp: return tmp.text;
            case InputField input: return input.text;
            case TMP_Text label: return label.text;
            case Text label: return label.text;
            case Toggle toggle: return toggle.isOn.ToString();
            case Slider slider: return slider.value.ToString(CultureInfo.InvariantCulture);
            case TMP_Dropdown dropdown: return dropdown.value >= 0 && dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : dropdown.value.ToString();
            case Object o: return o.name;
            case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
            case IEnumerable items: return string.Join("\n", items.Cast<object>().Select(Describe));
        }
        return value.ToString();
    }

    static object Convert(string text, Type type)
    {
        // "null" becomes null only for nullable and reference types, and enums parse
        // case-insensitively. Everything else goes through ChangeType: "3" to an int gives 3,
        // while a type that is not IConvertible, such as Vector3, throws and is printed as an
        // error.
        if (type == typeof(string) || type == typeof(object)) return text;
        var underlying = Nullable.GetUnderlyingType(type);
        if (underlying != null) return text == "null" ? null : Convert(text, underlying);
        if (type.IsEnum) return Enum.Parse(type, text, true);
        if (!type.IsValueType && text == "null") return null;
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static Type FindType(string name)
    {
        // The full-name pass runs over every assembly before the simple-name pass, and assembly
        // order decides ties, so a project type shadows an engine type with the same simple name.
        foreach (var assembly in Assemblies())
        {
            var type = assembly.GetType(name);
            if (type != null) return type;
        }
        foreach (var assembly in Assemblies())
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            var type = types.FirstOrDefault(t => t.Name == name && !t.IsGenericTypeDefinition);
            if (type != null) return type;
        }
        return null;
    }

    // The project's assembly first, then the engine's.
    static IEnumerable<Assembly> Assemblies()
    {
        yield return Assembly.Load("Program");
        yield return typeof(GameObject).Assembly;
        yield return typeof(TMP_Text).Assembly;
    }

    // Console output that goes on to the terminal and is also kept while a command runs.
    sealed class CaptureWriter : TextWriter
    {
        readonly TextWriter inner;
        readonly StringBuilder kept = new StringBuilder();
        /// <summary>
        /// Nesting depth of Begin calls: the kept text is cleared only by the outermost Begin and
        /// End.
        /// </summary>
        int depth;

        public CaptureWriter(TextWriter inner) { this.inner = inner; }

        public override Encoding Encoding => inner.Encoding;

        /// <summary>
        /// Writes, Begin and End all take the same lock, so a clear can never land in the middle of
        /// an append from another thread.
        /// </summary>
        public void Begin() { lock (kept) { if (depth++ == 0) kept.Clear(); } }

        public string End()
        {
            lock (kept)
            {
                string text = kept.ToString();
                if (--depth == 0) kept.Clear();
                return text;
            }
        }

        public override void Write(char value)
        {
            lock (kept)
            {
                inner.Write(value);
                if (depth > 0) kept.Append(value);
            }
        }

        public override void Write(string value)
        {
            lock (kept)
            {
                inner.Write(value);
                if (depth > 0) kept.Append(value);
            }
        }

        public override void Write(char[] buffer, int index, int count) => Write(new string(buffer, index, count));

        /// <summary>
        /// Always ends the line with \n, whatever the platform's newline is, so captured text has
        /// the same line ends everywhere.
        /// </summary>
        public override void WriteLine(string value) => Write(value + "\n");

        public override void Flush() => inner.Flush();
    }
}
