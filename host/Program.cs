/*
 * Drives the engine from a command script. Main first calls Start to register the scenes and load
 * the splash scene. It then reads one command per line until the input ends or a quit is
 * requested, and finishes by calling EngineLoop.Quit. Run trims and splits each line, echoes it
 * and passes it to Execute on the main thread, turning any exception into an "error:" line. Input
 * commands change mouse, key or scroll state and then run one frame. Inspection commands find
 * views by type name, walk dotted paths of fields, properties and list rows, convert text
 * arguments and print values with Describe.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using MarkLight;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Plays the engine: registers the scenes, loads "SplashScreen", runs frames and takes
    /// commands, one a line, from standard input or from the file given as the argument.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Start();
            // When an argument is given, the file it names is read in place of standard input; any
            // further arguments are ignored.
            var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            string line;
            // The quit check comes before ReadLine, so no further line is consumed once quit has
            // been requested.
            while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
                Run(line);
            // If the input ends without a quit, a "quit" command is run so that it is echoed and
            // printed like a scripted one.
            if (!EngineLoop.QuitRequested)
                Run("quit");
            EngineLoop.Quit();
            return 0;
        }

        /// <summary>
        /// Scenes must be registered before LoadSceneAsync asks for "SplashScreen" by name; one
        /// frame is then run before the first command is read.
        /// </summary>
        public static void Start()
        {
            Scenes.Register();
            SceneManager.LoadSceneAsync("SplashScreen", LoadSceneMode.Single).allowSceneActivation = true;
            EngineLoop.RunFrame();
        }

        public static void Frames(int count)
        {
            // The loop stops early once quit is requested. A count of zero or less runs no frames.
            for (var i = 0; i < count && !EngineLoop.QuitRequested; i++)
                EngineLoop.RunFrame();
        }

        /// <summary>Runs frames for the given seconds at the engine's pace, so that the code's
        /// wall-clock timers (DateTime.Now) see the same time pass as Time.time.</summary>
        public static void Wait(float seconds)
        {
            // Each frame stands for 1/30 s, so 0.5 seconds gives Ceiling(15) = 15 frames, and 1.01
            // seconds gives Ceiling(30.3) = 31.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            var count = (int)Math.Ceiling(seconds * 30);
            for (var i = 1; i <= count && !EngineLoop.QuitRequested; i++)
            {
                EngineLoop.RunFrame();
                // The target elapsed time after frame i is i*1000/30 ms in integer arithmetic
                // (frame 3 gives 100 ms). If the frames ran faster, the thread sleeps for the
                // difference. If they ran slower, nothing sleeps and no frame is skipped.
                var ahead = i * 1000 / 30 - (int)clock.ElapsedMilliseconds;
                if (ahead > 0)
                    System.Threading.Thread.Sleep(ahead);
            }
        }

        /// <summary>Runs one command and returns what it printed.</summary>
        public static string Run(string line)
        {
            // Empty entries are removed, so extra spaces between words do no harm. An argument
            // cannot contain a space, except the value of "set", which Execute takes from the
            // whole line.
            var parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#"))
                return "";
            Console.WriteLine("> " + line.Trim());
            string result = null;
            try
            {
                // As in the engine, a handler runs on the main thread with its context in place.
                EngineLoop.OnMainThread(() => result = Execute(parts[0], parts.Skip(1).ToArray(), line.Trim()));
            }
            catch (Exception e)
            {
                // Reflection calls such as Invoke and SetValue wrap a handler's exception in
                // TargetInvocationException. Unwrapping it reports the handler's own exception
                // type and message.
                var inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                result = "error: " + inner.GetType().Name + ": " + inner.Message;
            }
            // Commands that return null or "" print nothing. Run returns null for them, but "" for
            // blank and '#' lines.
            if (!string.IsNullOrEmpty(result))
                Console.WriteLine(result);
            return result;
        }

        static string Execute(string command, string[] args, string line)
        {
            // A missing argument throws IndexOutOfRangeException and a malformed number throws
            // FormatException. Run catches both and prints them as errors.
            switch (command)
            {
                case "frames": Frames(int.Parse(args[0])); return null;
                case "wait": Wait(float.Parse(args[0])); return null;
                // Each input command runs one frame after changing the input state, so code that
                // reads input during that frame sees the change. The mouse position always has z
                // 0.
                case "mouse": Input.SetMousePosition(new Vector3(float.Parse(args[0]), float.Parse(args[1]), 0)); Frames(1); return null;
                case "down": Input.SetMouseButton(int.Parse(args[0]), true); Frames(1); return null;
                case "up": Input.SetMouseButton(int.Parse(args[0]), false); Frames(1); return null;
                case "scroll": Input.SetScrollDelta(new Vector2(0, float.Parse(args[0]))); Frames(1); return null;
                case "hold": Input.SetKey(Key(args[0]), true); Frames(1); return null;
                case "release": Input.SetKey(Key(args[0]), false); Frames(1); return null;
                // The key is pressed in one frame and released in the next, so it is held for
                // exactly one frame.
                case "key":
                    Input.SetKey(Key(args[0]), true); Frames(1);
                    Input.SetKey(Key(args[0]), false); Frames(1);
                    return null;
                case "quit": EngineLoop.Quit(); return "quit";
                case "tree": return Tree(args[0]);
                case "call": return Call(args[0], args.Skip(1).ToArray());
                // The search for the path starts at index 4, just past "set ", so the value is
                // everything after the path with its inner spaces kept. For example, "set
                // MapSettings.MapWidth 40" passes "40".
                case "set": return Set(args[0], line.Substring(line.IndexOf(args[0], 4) + args[0].Length).Trim());
                case "select": return Select(args[0], int.Parse(args[1]));
                case "show": return Describe(Member(args[0]));
                case "view": return CreateView(args[0]);
                default: return "error: unknown command " + command;
            }
        }

        /// <summary>Creates a view of the type named so under the root view, as a layout holding it would.</summary>
        static string CreateView(string typeName)
        {
            // Only types in the assembly that defines MarkLight.View are searched. The first View
            // subclass whose simple name matches is used.
            var type = typeof(MarkLight.View).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName && typeof(MarkLight.View).IsAssignableFrom(t));
            if (type == null)
                throw new ArgumentException("no view type " + typeName);
            var view = new GameObject(typeName);
            // The parent is found through Find, so this throws "no view DungeonBuilderMainView"
            // unless the main scene has been built. Passing false keeps the new object's local
            // transform.
            view.transform.SetParent(Find("DungeonBuilderMainView").transform, false);
            view.AddComponent(type);
            Frames(1);
            return null;
        }

        /// <summary>
        /// Parsing ignores case, so "escape" and "Escape" give the same KeyCode.
        /// </summary>
        static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

        /// <summary>The active behaviour whose type is named so (an inactive one if none is active).</summary>
        static MonoBehaviour Find(string typeName)
        {
            // Types are matched by simple name only, so a subclass with another name does not
            // match. Entries that compare equal to null are skipped.
            var all = EngineLoop.Behaviours.Where(b => b != null && b.GetType().Name == typeName).ToList();
            // An active match is preferred over an inactive one; among several of either kind, the
            // first in EngineLoop.Behaviours wins.
            var found = all.FirstOrDefault(b => b.gameObject.activeInHierarchy) ?? all.FirstOrDefault();
            if (found == null)
                throw new ArgumentException("no view " + typeName);
            return found;
        }

        /// <summary>
        /// The first segment names a behaviour type. Each later segment is either a field or
        /// property (instance or static, of any visibility) or a numeric row of the previous value.
        /// The last member is returned unread, so Set can write to it. For
        /// "ToolsMenu.BuildTab.PlaceableList", the result is the BuildTab value as owner and the
        /// PlaceableList member.
        /// </summary>
        static (object owner, MemberInfo member) Resolve(string path)
        {
            var names = path.Split('.');
            object owner = Find(names[0]);
            MemberInfo member = null;
            for (var i = 1; i < names.Length; i++)
            {
                // A member is read only when another segment follows it, which is what leaves the
                // last one unread.
                if (member != null)
                    owner = Value(owner, member);
                if (int.TryParse(names[i], out var row)) // a row of a list, as in List.0.Checked
                {
                    // ElementAt throws when the row is past the end, and the cast throws when the
                    // value is not enumerable.
                    owner = ((IEnumerable)owner).Cast<object>().ElementAt(row);
                    member = null;
                    continue;
                }
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
                // A field is looked up before a property, so a field wins when both share a name.
                member = owner.GetType().GetField(names[i], flags) ?? (MemberInfo)owner.GetType().GetProperty(names[i], flags);
                if (member == null)
                    throw new ArgumentException("no field " + path);
            }
            return (owner, member);
        }

        static object Value(object owner, MemberInfo member) =>
            member is FieldInfo field ? field.GetValue(owner) : ((PropertyInfo)member).GetValue(owner);

        static object Member(string path)
        {
            var (owner, member) = Resolve(path);
            return Value(owner, member);
        }

        /// <summary>
        /// The checks run in this order. Strings pass through unchanged, EventArgs parameters get
        /// EventArgs.Empty whatever the text, enums ignore case, colours are read as hex, and
        /// row-selection data comes from ClickedRow. Any other type uses its TypeDescriptor
        /// converter with the invariant culture, so "1.5" is a float in any locale.
        /// </summary>
        static object Convert(string text, Type type)
        {
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type == typeof(EventArgs)) return EventArgs.Empty;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(Color) || type == typeof(Color?)) return MarkLight.ValueConverters.ColorValueConverter.HexToColor(text);
            if (type == typeof(MarkLight.Views.UI.ItemSelectionActionData)) return ClickedRow(text);
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }

        /// <summary>What a List hands its ItemSelected action when the row showing this text is clicked.</summary>
        static MarkLight.Views.UI.ItemSelectionActionData ClickedRow(string text)
        {
            // A new ListItem object with no parent is created, and both its Item and its Text hold
            // the given string.
            var row = new GameObject("ListItem").AddComponent<MarkLight.Views.UI.ListItem>();
            row.Item.Value = text;
            row.Text.Value = text;
            return new MarkLight.Views.UI.ItemSelectionActionData { ItemView = row, Item = text };
        }

        /// <summary>
        /// The path is split at its first dot, so "SaveLoad.Foo" means view SaveLoad and method
        /// Foo. Without a dot, Substring(0, -1) throws and Run prints the error. The first instance
        /// method with that name and that parameter count is taken, so overloads are told apart
        /// only by how many arguments they take.
        /// </summary>
        static string Call(string path, string[] args)
        {
            var dot = path.IndexOf('.');
            var view = Find(path.Substring(0, dot));
            var name = path.Substring(dot + 1);
            var method = view.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
            if (method == null)
                throw new ArgumentException("no handler " + path);
            var values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
            var result = method.Invoke(view, values);
            // An IEnumerator result is started as a coroutine on the view.
            if (result is IEnumerator routine)
                view.StartCoroutine(routine);
            // A void method prints nothing; any other result is printed through Describe.
            return method.ReturnType == typeof(void) ? null : Describe(result);
        }

        static string Set(string path, string text)
        {
            var (owner, member) = Resolve(path);
            var current = Value(owner, member);
            var valueProperty = current?.GetType().GetProperty("Value");
            // When the current value's type name starts with "_" and it has a Value property, only
            // that Value is replaced and the held object stays the same. Otherwise, including when
            // the current value is null, the field or property itself is set.
            if (current != null && current.GetType().Name.StartsWith("_") && valueProperty != null)
                valueProperty.SetValue(current, Convert(text, valueProperty.PropertyType));
            else if (member is FieldInfo field)
                field.SetValue(owner, Convert(text, field.FieldType));
            else
                ((PropertyInfo)member).SetValue(owner, Convert(text, ((PropertyInfo)member).PropertyType));
            return null;
        }

        static string Select(string path, int index)
        {
            var list = Member(path);
            // A "_" wrapper is replaced by its Value before SelectedIndex is set. SelectedItem is
            // then read back and printed.
            if (list?.GetType().Name.StartsWith("_") == true)
                list = list.GetType().GetProperty("Value").GetValue(list);
            list.GetType().GetProperty("SelectedIndex").SetValue(list, index);
            return Describe(list.GetType().GetProperty("SelectedItem").GetValue(list));
        }

        static string Describe(object value)
        {
            // Null prints as "null". A "_" wrapper with a Value is described by that value,
            // recursively.
            if (value == null) return "null";
            var type = value.GetType();
            if (type.Name.StartsWith("_") && type.GetProperty("Value") != null)
                return Describe(type.GetProperty("Value").GetValue(value));
            // Strings are checked before IEnumerable so that they are not printed character by
            // character. Collections print as "[a, b]", with each element described in the same
            // way.
            if (value is string text) return text;
            if (value is IEnumerable items)
                return "[" + string.Join(", ", items.Cast<object>().Select(Describe)) + "]";
            return value.ToString();
        }

        static string Tree(string name)
        {
            // Only loaded scenes are searched, inactive objects included. The active scene may
            // also be one of the named ones, and the first transform whose name matches exactly,
            // in this order, is used.
            var scenes = new[] { SceneManager.GetActiveScene(), SceneManager.GetSceneByName("SplashScreen"), SceneManager.GetSceneByName("DungeonBuilder") };
            var root = scenes.Where(s => s.isLoaded).SelectMany(s => s.GetRootGameObjects())
                .SelectMany(g => g.GetComponentsInChildren<Transform>(true)).FirstOrDefault(t => t.name == name);
            if (root == null)
                throw new ArgumentException("no GameObject " + name);
            var output = new System.Text.StringBuilder();
            Print(root, 0, output);
            // TrimEnd drops the line break after the last printed line.
            return output.ToString().TrimEnd();
        }

        /// <summary>
        /// Prints one line per transform, indented two spaces per depth, then its children in
        /// order. The world position is always shown. Other details appear only when they differ
        /// from the defaults: an inactive flag, the sprite name, text with font, size, alignment
        /// and colour, alpha below 1 (the sprite colour taking precedence over the text colour),
        /// scale other than one, and rotation other than zero.
        /// </summary>
        static void Print(Transform transform, int depth, System.Text.StringBuilder output)
        {
            var renderer = transform.GetComponent<SpriteRenderer>();
            var sprite = renderer?.sprite;
            var tmp = transform.GetComponent<TMPro.TMP_Text>();
            var text = tmp?.text;
            var alpha = renderer != null ? renderer.color.a : tmp != null ? tmp.color.a : 1f;
            output.Append(new string(' ', depth * 2)).Append(transform.name)
                .Append(transform.gameObject.activeSelf ? "" : " (inactive)")
                .Append(" at ").Append(transform.position)
                .Append(sprite != null ? " sprite " + sprite.name : "")
                .Append(text != null ? $" text \"{text}\" font {tmp.font?.name} size {tmp.fontSize} {tmp.alignment} color {ColorHelper.ColorToRgbHex(tmp.color)}" : "")
                .Append(alpha < 1f ? $" alpha {alpha:0.00}" : "")
                .Append(transform.localScale != Vector3.one ? " scale " + transform.localScale : "")
                .Append(transform.rotation.eulerAngles != Vector3.zero ? " rotation " + transform.rotation.eulerAngles : "").AppendLine();
            for (var i = 0; i < transform.childCount; i++)
                Print(transform.GetChild(i), depth + 1, output);
        }
    }
}
