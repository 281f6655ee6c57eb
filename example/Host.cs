// The example host: plays Unity's part for the scripts of src/. It builds a scene, steps frames,
// takes the user's actions one line at a time and prints the screen as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Drives the scripts of a built scene from text commands and reports their state back as text.
/// Start clears static state left by an earlier scene, points Application's data and persistent
/// paths at real folders, builds the scene and runs its first frame; only then does it return a
/// Host. Each Run call then reads one command: wait steps frames for a span of time, and any other
/// command goes through Execute, which feeds pointer, widget, mouse and key input to the scene or
/// prints objects, and is then followed by one frame. Objects are named by paths that Find resolves
/// over a depth-first walk of the scene, and mistakes in a command surface as HostException, which
/// is printed rather than logged.
/// </summary>
public class Host
{
    /// <summary>
    /// Receives everything the host prints: the persistent path, error lines, the tree from show
    /// and the field list from inspect.
    /// </summary>
    private readonly TextWriter output;

    private Host(TextWriter output)
    {
        this.output = output;
    }

    // Starts a scene afresh, as entering play mode does: static state anew, the scene built, one frame run.
    public static Host Start(string scene, string dataPath, TextWriter output)
    {
        // Static state outlives a scene within one process, so the engine loop and the scripts'
        // static collections are emptied before building; without this a second Start would still
        // see the first scene's root objects, loaded prefabs and registered products.
        EngineLoop.Reset();
        SkillEditor.weaponPrefabsDic.Clear();
        SkillEditor.effectPrefabs.Clear();
        SkillEditor.effectPrefabsUI.Clear();
        SkillEditor.characterDic.Clear();
        SkillEditor.skillDataDic.Clear();
        ProductInfo.AllInfos.Clear();
        // Unity's runtime has GB2312 and the other code pages.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        Application.dataPath = Path.GetFullPath(dataPath);
        // A fresh temporary folder on each start, so files one run saves are never read back by
        // the next; the path is printed so a run's saved files can be found.
        Application.persistentDataPath = Directory.CreateTempSubdirectory("persistent-").FullName;
        output.WriteLine("persistentDataPath: " + Application.persistentDataPath);
        Scenes.Build(scene);
        // One frame runs before any command is read, so the scene has had its first update when
        // the first command arrives.
        EngineLoop.Step();
        return new Host(output);
    }

    public void Run(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with # are skipped without stepping a frame.
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return;
        }
        string[] words = line.Split(' ');
        // Everything after the second word, inner spaces kept: for "type Name hello world",
        // words[0] is "type" and words[1] is "Name", so Substring(4 + 4 + 2 = 10) gives "hello
        // world". With two words or fewer it is empty.
        string rest = words.Length > 2 ? line.Substring(words[0].Length + words[1].Length + 2) : string.Empty;
        try
        {
            if (words[0] == "wait")
            {
                // wait takes seconds and runs that many frames of deltaTime, rounded: with a
                // deltaTime of 0.02, "wait 0.5" runs 25 frames and "wait 0.005" runs none. It
                // returns before the shared Step below, so it adds no extra frame.
                for (int i = (int)Math.Round(Number(words, 1) / Time.deltaTime); i > 0; i--)
                {
                    EngineLoop.Step();
                }
                return;
            }
            Execute(words, rest);
        }
        catch (HostException e)
        {
            // A command error is reported and no frame is stepped, so a mistyped line leaves the
            // scene as it was.
            output.WriteLine("error: " + e.Message);
            return;
        }
        catch (Exception e)
        {
            // A script's exception, logged as Unity's event system logs it.
            Debug.LogException(e);
        }
        // Every executed command, including one whose script threw, is followed by one frame, so
        // changes that scripts make in Update show before the next command runs.
        EngineLoop.Step();
    }

    private void Execute(string[] words, string rest)
    {
        switch (words[0])
        {
            case "click":
                // A click is sent as three separate events in Unity's order, each with a fresh
                // PointerEventData, and each climbs the hierarchy on its own, so down, up and
                // click can reach different objects.
                Send<IPointerDownHandler>(Find(words, 1), h => h.OnPointerDown(Pointer()));
                Send<IPointerUpHandler>(Find(words, 1), h => h.OnPointerUp(Pointer()));
                Send<IPointerClickHandler>(Find(words, 1), h => h.OnPointerClick(Pointer()));
                break;
            case "press":
                Send<IPointerDownHandler>(Find(words, 1), h => h.OnPointerDown(Pointer()));
                break;
            case "release":
                Send<IPointerUpHandler>(Find(words, 1), h => h.OnPointerUp(Pointer()));
                break;
            case "enter":
                // The hovered object is set on the event system before the enter handlers run, and
                // cleared before the exit handlers, so a handler reading it sees the new value.
                EventSystem.current.hovered = Find(words, 1);
                Send<IPointerEnterHandler>(Find(words, 1), h => h.OnPointerEnter(Pointer()));
                break;
            case "exit":
                EventSystem.current.hovered = null;
                Send<IPointerExitHandler>(Find(words, 1), h => h.OnPointerExit(Pointer()));
                break;
            case "type":
                // The whole text is set in one assignment, not key by key; it is everything after
                // the object's path, spaces included.
                Widget<InputField>(words).text = rest;
                break;
            case "choose":
                Dropdown dropdown = Widget<Dropdown>(words);
                // Options are matched by exact text; when two share a text, the first wins.
                int index = dropdown.options.FindIndex(option => option.text == rest);
                if (index < 0)
                {
                    throw new HostException("no option " + rest);
                }
                dropdown.value = index;
                break;
            case "toggle":
                // Any word other than "on" turns the toggle off.
                Widget<Toggle>(words).isOn = Word(words, 2) == "on";
                break;
            case "slide":
                Widget<Slider>(words).value = Number(words, 2);
                break;
            case "mouse":
                Input.mousePosition = new Vector3(Number(words, 1), Number(words, 2), 0);
                break;
            case "button":
                // Any word other than "down" releases the button; the number is cast to int, so
                // 1.7 names button 1.
                Input.SetMouseButton((int)Number(words, 1), Word(words, 2) == "down");
                break;
            case "key":
                // Names follow the KeyCode enum and are case-sensitive; Enum.TryParse also accepts
                // a number such as 32.
                if (!Enum.TryParse(Word(words, 1), out KeyCode key))
                {
                    throw new HostException("no key " + words[1]);
                }
                Input.PressKey(key);
                break;
            case "wheel":
                Input.SetAxis("Mouse ScrollWheel", Number(words, 1));
                break;
            case "show":
                // With no path, every root object is shown in turn; inactive roots print nothing,
                // since Show stops at them.
                foreach (GameObject go in words.Length > 1 ? new[] { Find(words, 1) } : EngineLoop.rootObjects.ToArray())
                {
                    Show(go, 0);
                }
                break;
            case "inspect":
                Inspect(Find(words, 1), Word(words, 2));
                break;
            case "product":
                string[] labels = rest.Split('|');
                // Every registered ProductInfo with this id is updated. ToArray copies the matches
                // first, so UpdateText may change AllInfos without breaking the loop. The rest of
                // the line is split on '|'; a missing second or third part is passed as null.
                foreach (ProductInfo info in ProductInfo.AllInfos.Where(info => info != null && info.ProductId == words[1]).ToArray())
                {
                    info.UpdateText(new Product(new ProductMetadata(labels[0], labels.ElementAtOrDefault(1), labels.ElementAtOrDefault(2))));
                }
                break;
            default:
                throw new HostException("unknown command " + words[0]);
        }
    }

    private static string Word(string[] words, int index)
    {
        if (words.Length <= index)
        {
            throw new HostException("missing argument");
        }
        return words[index];
    }

    private static float Number(string[] words, int index)
    {
        // Invariant culture, so the decimal point is always '.' whatever the machine's locale.
        if (!float.TryParse(Word(words, index), NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
        {
            throw new HostException("not a number: " + words[index]);
        }
        return value;
    }

    private static PointerEventData Pointer()
    {
        return new PointerEventData(EventSystem.current);
    }

    private static T Widget<T>(string[] words)
    {
        T widget = Find(words, 1).GetComponent<T>();
        if (widget == null)
        {
            throw new HostException(words[1] + " has no " + typeof(T).Name);
        }
        return widget;
    }

    // Sends an event, as Unity's EventSystem does, to the nearest object up the hierarchy that handles it.
    private static void Send<T>(GameObject go, Action<T> call)
    {
        // Climbs from the object towards the root; at the first level with any usable handler all
        // of its handlers are called and the climb stops, so a parent never gets an event its
        // child handled. With no handler at any level, nothing happens.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            // Components that are not Behaviours always count; Behaviours count only when enabled
            // and active.
            T[] handlers = t.gameObject.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
            if (handlers.Length > 0)
            {
                foreach (T handler in handlers)
                {
                    call(handler);
                }
                return;
            }
        }
    }

    private static IEnumerable<GameObject> Children(GameObject go)
    {
        for (int i = 0; i < go.transform.childCount; i++)
        {
            yield return go.transform.GetChild(i).gameObject;
        }
    }

    private static IEnumerable<GameObject> AllObjects()
    {
        // Depth-first pre-order: roots and children are pushed in reverse so they pop in their own
        // order, giving A, A's children and their subtrees, then B.
        Stack<GameObject> open = new Stack<GameObject>(EngineLoop.rootObjects.Reverse());
        while (open.Count > 0)
        {
            GameObject go = open.Pop();
            yield return go;
            foreach (GameObject child in Children(go).Reverse())
            {
                open.Push(child);
            }
        }
    }

    // PATH: names joined by '/', matched against the end of an object's path; NAME#N takes the N-th
    // such object. Active objects are looked at first.
    public static GameObject Find(string path)
    {
        // Active objects are tried first; only when no active object matches is an inactive one
        // accepted, so a path can still reach a hidden panel.
        GameObject found = Resolve(path, true) ?? Resolve(path, false);
        if (found == null)
        {
            throw new HostException("no object " + path);
        }
        return found;
    }

    private static GameObject Find(string[] words, int index)
    {
        return Find(Word(words, index));
    }

    private static GameObject Resolve(string path, bool activeOnly)
    {
        IEnumerable<GameObject> matches = null;
        foreach (string segment in path.Split('/'))
        {
            string[] parts = segment.Split('#');
            // The first segment matches at any depth; each later segment matches only children of
            // the previous segment's matches, so "A/B" finds a B that is a direct child of some A.
            IEnumerable<GameObject> named = (matches == null ? AllObjects() : matches.SelectMany(Children))
                .Where(go => go.name == parts[0] && (!activeOnly || go.activeInHierarchy));
            // #N counts from 1 among this segment's matches, in walk order. Skip with a negative
            // count skips nothing, so #0 acts as #1; an N past the end leaves no match.
            matches = parts.Length > 1 ? named.Skip(int.Parse(parts[1]) - 1).Take(1).ToList() : named.ToList();
        }
        return matches.FirstOrDefault();
    }

    private void Show(GameObject go, int depth)
    {
        // An inactive object is left out together with its whole subtree.
        if (!go.activeInHierarchy)
        {
            return;
        }
        // Two spaces per level of depth, then the name and the world position's x and y.
        StringBuilder line = new StringBuilder(new string(' ', depth * 2) + go.name + " " + Format(go.transform.position));
        foreach (Component component in go.GetComponents<Component>())
        {
            string shown = Describe(component);
            if (shown != null)
            {
                line.Append("  " + shown);
            }
        }
        output.WriteLine(line);
        foreach (GameObject child in Children(go))
        {
            Show(child, depth + 1);
        }
    }

    private static string Describe(Component component)
    {
        switch (component)
        {
            case Text text:
                return "Text \"" + text.text + "\" " + ColorName(text.color);
            case InputField input:
                return "InputField \"" + input.text + "\"";
            case Dropdown dropdown:
                // Shows the chosen option's text, then all options; an empty list shows "" rather
                // than indexing by value.
                return "Dropdown \"" + (dropdown.options.Count > 0 ? dropdown.options[dropdown.value].text : string.Empty) + "\" of [" + string.Join(", ", dropdown.options.Select(o => o.text)) + "]";
            case Toggle toggle:
                return "Toggle " + (toggle.isOn ? "on" : "off");
            case Slider slider:
                return "Slider " + slider.value.ToString("0.###", CultureInfo.InvariantCulture) + " of " + slider.minValue.ToString(CultureInfo.InvariantCulture) + ".." + slider.maxValue.ToString("0.###", CultureInfo.InvariantCulture);
            case Image image:
                // White images are left out of the line; other colours are named or shown as rgba.
                return image.color.Equals(Color.white) ? null : "Image " + ColorName(image.color);
            case DragonBones.UnityArmatureComponent armature:
                // Dispose clears the armature, so a disposed component is reported rather than
                // read.
                if (armature.armature == null)
                {
                    return "Armature disposed";
                }
                DragonBones.AnimationState state = armature.animation.lastAnimationState;
                return "Armature " + (state == null ? "-" : state.name + " " + state.currentTime.ToString("0.00", CultureInfo.InvariantCulture) + "s " + (state.isPlaying ? "playing" : "stopped"))
                    + " skin \"" + (armature.armature.skin == null ? string.Empty : armature.armature.skin.name) + "\"";
            case LineRenderer line:
                return "Line [" + string.Join(" ", Enumerable.Range(0, line.positionCount).Select(i => Format(line.GetPosition(i)))) + "]";
            case ParticleSystem particles:
                return "Particles " + (particles.isPlaying ? "playing" : "stopped");
            default:
                return null;
        }
    }

    private static string ColorName(Color color)
    {
        if (color.Equals(Color.white))
        {
            return "white";
        }
        if (color.Equals(Color.black))
        {
            return "black";
        }
        if (color.Equals(Color.red))
        {
            return "red";
        }
        // Any other colour prints its raw 0 to 1 components, for example rgba(0, 1, 0, 0.5).
        return string.Format(CultureInfo.InvariantCulture, "rgba({0}, {1}, {2}, {3})", color.r, color.g, color.b, color.a);
    }

    private static string Format(Vector3 v)
    {
        // Only x and y, with at most two decimals: (-2, -1, 0) prints as (-2, -1).
        return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", v.x, v.y);
    }

    private void Inspect(GameObject go, string typeName)
    {
        // Matched by short or full type name; when several components match, the first wins.
        Component component = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == typeName || c.GetType().FullName == typeName);
        if (component == null)
        {
            throw new HostException(go.name + " has no " + typeName);
        }
        // Only public instance fields are listed, not properties or private fields.
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            output.WriteLine(field.Name + " = " + Value(field.GetValue(component)));
        }
    }

    private static string Value(object value)
    {
        switch (value)
        {
            case null:
                return "null";
            case UnityEngine.Object obj:
                // The comparison uses UnityEngine.Object's own == operator, so an object it counts
                // as destroyed prints null instead of its name.
                return obj == null ? "null" : obj.name;
            case string text:
                return "\"" + text + "\"";
            case float number:
                return number.ToString(CultureInfo.InvariantCulture);
            case Color color:
                return ColorName(color);
            // Strings are matched earlier, so they are not printed as lists of characters; arrays
            // and lists print element by element, each through Value again.
            case IEnumerable items:
                return "[" + string.Join(", ", items.Cast<object>().Select(Value)) + "]";
            default:
                return value.ToString();
        }
    }
}

/// <summary>
/// Marks a mistake in a command; Run prints it as an error line and, unlike a script's exception,
/// steps no frame.
/// </summary>
public class HostException : Exception
{
    public HostException(string message) : base(message)
    {
    }
}
