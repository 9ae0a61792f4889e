/*
 * Drives the game from standard input with no player. Main registers the scenes built in code,
 * loads "Main", runs one frame of 1/30 s, then reads commands line by line. It echoes each command
 * with "> " and hands it to Run, which dispatches to Show, Click, Send or an Engine call. Most
 * commands then run one more 1/30 s frame, so their effects have settled before the next line is
 * read. Show prints each visible object under a slash path with [n] indices. Find resolves those
 * paths, so Click and PathOf name objects the same way Show does.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: plays the engine's part. It builds the scenes in code, runs the frame loop and reads
/// one command a line from standard input: show, click PATH, key escape, wait SECONDS,
/// send NAME METHOD [ARG], load SCENE, quit.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Parsing and formatting use the invariant culture on every thread, so "0.5" in a wait
        // command parses the same on any machine and ToString("0.##") always prints a dot.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        Engine.LoadLevel("Main");
        Engine.Frame(1f / 30);
        string line;
        // The loop ends at end of input, when the game sets Engine.quitRequested during a frame,
        // or on the quit command.
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without an echo, so a command
            // script can hold comments.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            // The echo comes before the command's own output, so a transcript pairs each command
            // with what it printed.
            Console.WriteLine("> " + line);
            if (line == "quit")
            {
                // Typing quit leaves the loop without setting Engine.quitRequested, so the
                // "[quit]" line below appears only when the flag is set.
                break;
            }
            Console.Write(Run(line));
        }
        if (Engine.quitRequested)
        {
            Console.WriteLine("[quit]");
        }
    }

    /// <summary>
    /// Runs one command and returns what it prints.
    /// </summary>
    public static string Run(string line)
    {
        // Splits into at most two parts: the command word and the rest. For example, "click
        // Menus/Main Menu/Play" keeps "Menus/Main Menu/Play" whole as the argument, and a bare
        // "show" gives an empty argument.
        var parts = line.Split(new[] { ' ' }, 2);
        var arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        // Command words are matched exactly and case-sensitively. Anything not listed falls
        // through to the unknown-command message.
        switch (parts[0])
        {
            case "show":
                return Show();
            case "click":
                var clicked = string.Empty;
                // An exception in the tapped object's handler prints as the engine prints it.
                try { clicked = Click(arg); } catch (Exception e) { Engine.Report(e); }
                // The frame runs even when the click threw, so whatever the handler started still
                // advances before the next command.
                Engine.Frame(1f / 30);
                return clicked;
            case "key":
                // Escape is the only key this command accepts.
                if (arg != "escape")
                {
                    return "unknown key: " + arg + "\n";
                }
                // Down, up, and the frame in which the menus take the new focus.
                Engine.KeyPress(KeyCode.Escape);
                Engine.Run(3f / 30);
                return string.Empty;
            case "wait":
                // A value that is not a number throws out of Run, and neither Run nor Main catches
                // it.
                Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                return string.Empty;
            case "send":
                // Splits into at most three parts: NAME, METHOD and the rest. The argument may
                // therefore contain spaces, as in "Dialog Show two words".
                var sent = Send(arg.Split(new[] { ' ' }, 3));
                Engine.Frame(1f / 30);
                return sent;
            case "load":
                Engine.LoadLevel(arg);
                Engine.Frame(1f / 30);
                return string.Empty;
        }
        return "unknown command: " + parts[0] + "\n";
    }

    public static string Show()
    {
        var sb = new StringBuilder();
        foreach (var root in Engine.Roots())
        {
            // Each root's path starts with its own name, indexed if another root has the same
            // name.
            Show(root.transform, Name(root.transform), sb);
        }
        return sb.ToString();
    }

    static void Show(Transform t, string path, StringBuilder sb)
    {
        // An inactive object hides its whole subtree: its children are skipped even if they are
        // active themselves.
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        var what = Shows(t.gameObject);
        // An object that shows nothing prints no line, but its children are still visited.
        if (what.Length > 0)
        {
            sb.Append(path).Append(what).Append('\n');
        }
        foreach (Transform child in t)
        {
            // The child's path extends the parent's path in the same format Find parses.
            Show(child, path + "/" + Name(child), sb);
        }
    }

    /// <summary>
    /// What an object puts on the screen: its text, number, bar value, sprite and bone clip.
    /// </summary>
    static string Shows(GameObject go)
    {
        var s = string.Empty;
        var text = go.GetComponent<Text>();
        // Newlines are escaped as \n, so each object stays on one output line.
        if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
        {
            s += " \"" + text.text.Replace("\n", "\\n") + "\"" + Tint(text.color);
        }
        var mesh = go.GetComponent<TextMesh>();
        if (mesh != null && !string.IsNullOrEmpty(mesh.text))
        {
            s += " \"" + mesh.text.Replace("\n", "\\n") + "\"" + Tint(mesh.color);
        }
        var tkText = go.GetComponent<tk2dTextMesh>();
        if (tkText != null && !string.IsNullOrEmpty(tkText.text))
        {
            s += " \"" + tkText.text.Replace("\n", "\\n") + "\"" + Tint(tkText.color);
        }
        var slider = go.GetComponent<Slider>();
        if (slider != null)
        {
            // "0.##" prints at most two decimals: 0.666 becomes "0.67", and 1 becomes "1".
            s += " value " + slider.value.ToString("0.##");
        }
        var image = go.GetComponent<Image>();
        if (image != null && image.enabled && image.sprite != null)
        {
            s += " [" + image.sprite.name + "]" + Tint(image.color);
        }
        var sprite = go.GetComponent<SpriteRenderer>();
        if (sprite != null && sprite.enabled && sprite.sprite != null)
        {
            s += " [" + sprite.sprite.name + "]" + Tint(sprite.color);
        }
        var bone = go.GetComponent<SmoothMoves.BoneAnimation>();
        if (bone != null)
        {
            // "(Clone)" is removed, so an instantiated bone prints under its prefab's name.
            s += " bone " + bone.name.Replace("(Clone)", string.Empty) + " playing " + (bone.current == null ? "nothing" : bone.current.name);
        }
        return s;
    }

    static string Tint(Color c)
    {
        // The alpha check comes first: a half-transparent green prints " (alpha 0.5)" and not "
        // (green)". An opaque colour other than pure green or red adds nothing.
        if (c.a < 0.99f)
        {
            return " (alpha " + c.a.ToString("0.##") + ")";
        }
        if (c == Color.green || c == Color.red)
        {
            return c == Color.green ? " (green)" : " (red)";
        }
        return string.Empty;
    }

    /// <summary>
    /// A child's name, with its 1-based index among same-named siblings when the name repeats.
    /// </summary>
    static string Name(Transform t)
    {
        // A root is compared with all roots; any other object only with its parent's direct
        // children.
        var siblings = t.parent == null ? Engine.Roots().Select(g => g.transform).ToList() : t.parent.Cast<Transform>().ToList();
        var same = siblings.Where(s => s.name == t.name).ToList();
        // With three siblings named "Item", the second prints as "Item[2]"; the index follows the
        // sibling order. A name that occurs once gets no index.
        return same.Count > 1 ? t.name + "[" + (same.IndexOf(t) + 1) + "]" : t.name;
    }

    public static GameObject Find(string path)
    {
        Transform found = null;
        foreach (var part in path.Split('/'))
        {
            var name = part;
            var index = 1;
            var bracket = part.LastIndexOf('[');
            // "Slot[2]" becomes name "Slot" and index 2. A segment without brackets takes the
            // first match, and bracket > 0 keeps a name that starts with '[' from being read as an
            // index.
            if (bracket > 0 && part.EndsWith("]"))
            {
                name = part.Substring(0, bracket);
                index = int.Parse(part.Substring(bracket + 1, part.Length - bracket - 2));
            }
            var candidates = (found == null ? Engine.Roots().Select(g => g.transform) : found.Cast<Transform>())
                .Where(t => t.name == name).ToList();
            // A path whose index is larger than the number of same-named objects finds nothing.
            if (candidates.Count < index)
            {
                return null;
            }
            found = candidates[index - 1];
        }
        return found == null ? null : found.gameObject;
    }

    /// <summary>
    /// The tap the engine would deliver at the object's point: nothing reaches an object that is
    /// hidden or whose canvas group does not take input.
    /// </summary>
    public static string Click(string path)
    {
        var go = Find(path);
        // A missing object, or one inactive anywhere up its hierarchy, gets no tap at all.
        if (go == null || !go.activeInHierarchy)
        {
            return "[click] nothing shown at " + path + "\n";
        }
        // GetComponentsInParent includes the object itself. One group on the way up that blocks no
        // raycasts or is not interactable refuses the tap.
        foreach (var group in go.GetComponentsInParent<CanvasGroup>())
        {
            if (!group.blocksRaycasts || !group.interactable)
            {
                return "[click] " + path + " takes no input now\n";
            }
        }
        // As the engine's input does, the tap at the object's point goes to the front-most object
        // there, and from it to the nearest object above it that takes taps.
        var data = new PointerEventData(EventSystem.current) { position = Center(go) };
        var hits = new List<RaycastResult>();
        EventSystem.current.RaycastAll(data, hits);
        if (hits.Count == 0)
        {
            return "[click] nothing takes taps at " + path + "\n";
        }
        var named = Taker(go);
        go = Taker(hits[0].gameObject);
        // If the front-most hit resolves to a different taker than the named object, the output
        // says where the tap went. Tapping the text inside a button resolves to the button both
        // ways and prints nothing.
        var taken = go == named ? string.Empty : "[click] the tap at " + path + " went to " + PathOf(go.transform) + "\n";
        // Execute returns false when no IPointerClickHandler on the object handled the click. A
        // tk2d item then gets a simulated click instead.
        if (!ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler))
        {
            var item = go.GetComponent<tk2dUIItem>();
            if (item == null)
            {
                return taken + "[click] " + PathOf(go.transform) + " does not take taps\n";
            }
            item.SimulateClick();
        }
        return taken;
    }

    static GameObject Taker(GameObject go)
    {
        // Climbs from the object to the nearest object, itself included, that has a click handler
        // or a tk2d item. At a root it stops and returns the root even if the root takes no taps.
        while (go.transform.parent != null && go.GetComponent<IPointerClickHandler>() == null && go.GetComponent<tk2dUIItem>() == null)
        {
            go = go.transform.parent.gameObject;
        }
        return go;
    }

    static string PathOf(Transform t)
    {
        // Builds the path from the root down, in the same form Show prints and Find reads.
        return t.parent == null ? Name(t) : PathOf(t.parent) + "/" + Name(t);
    }

    static Vector2 Center(GameObject go)
    {
        // The order is collider bounds centre, then RectTransform corner midpoint, then transform
        // position. GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so
        // corners 0 and 2 are opposite and their midpoint is the centre.
        var box = go.GetComponent<Collider>();
        if (box != null)
        {
            return box.bounds.center;
        }
        var rect = go.transform as RectTransform;
        if (rect != null)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            return (corners[0] + corners[2]) / 2;
        }
        return go.transform.position;
    }

    static string Send(string[] args)
    {
        if (args.Length < 2)
        {
            return "usage: send NAME METHOD [ARG]\n";
        }
        // GameObject.Find only finds active objects.
        var go = GameObject.Find(args[0]);
        if (go == null)
        {
            return "[send] no object " + args[0] + "\n";
        }
        if (args.Length < 3)
        {
            // DontRequireReceiver means no error when no component has the method.
            go.SendMessage(args[1], SendMessageOptions.DontRequireReceiver);
            return string.Empty;
        }
        // Native plugins pass strings; a method that takes a number gets the parsed number.
        object value = args[2];
        // The first component with a one-parameter method of that name decides the type. If that
        // parameter is an int, "5" is sent as the number 5. If no component matches, the text is
        // sent unchanged, and text that does not convert throws from ChangeType.
        foreach (var component in go.GetComponents<MonoBehaviour>())
        {
            var method = component.GetType().GetMethod(args[1], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (method != null && method.GetParameters().Length == 1)
            {
                value = Convert.ChangeType(args[2], method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture);
                break;
            }
        }
        go.SendMessage(args[1], value, SendMessageOptions.DontRequireReceiver);
        return string.Empty;
    }
}
