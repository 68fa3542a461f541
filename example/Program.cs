using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part: opens the first scene, then turns each line of input into the frames that the engine would run.
/// Started with the argument FurnitureManager, the interior holds FurnitureManager in place of FurnitureSystem.
/// </summary>
public static class Host
{
    public const string Verbs = "key K | hold K N | mouse X Y | click [X Y] | rclick | scroll D | press NAME | drag NAME X Y | walk X Z | wait N | show";

    public static void Main(string[] args)
    {
        Start(args.Contains("FurnitureManager"));
        Console.WriteLine("verbs: " + Verbs);
        for (string line; (line = Console.ReadLine()) != null;)
            Do(line);
    }

    public static void Start(bool furnitureManager)
    {
        Scenes.Register(furnitureManager);
        Engine.OpenScene(Scenes.First);
        Engine.Frame();
    }

    /// <summary>Runs one input line. An unknown verb or name says so and changes nothing.</summary>
    public static void Do(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        string rest = string.Join(" ", w.Skip(1));
        float N(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        try
        {
            switch (w[0])
            {
                case "key": Key(w[1], 1); break;
                case "hold": Key(w[1], (int)N(2)); break;
                case "mouse": Pointer(N(1), N(2)); Engine.Frame(); break;
                case "click":
                    if (w.Length > 2) Pointer(N(1), N(2)); else Engine.pointerOver = null;
                    Engine.mousePressed.Add(0);
                    Engine.Frame();
                    break;
                case "rclick": Engine.mousePressed.Add(1); Engine.Frame(); break;
                case "scroll": Engine.scroll = N(1); Engine.Frame(); break;
                case "press": Press(rest); break;
                case "drag": Drag(string.Join(" ", w.Skip(1).SkipLast(2)), N(w.Length - 2), N(w.Length - 1)); break;
                case "walk": Walk(N(1), N(2)); break;
                case "wait": for (int i = 0; i < N(1); i++) Engine.Frame(); break;
                case "show": Show(); break;
                default: Console.WriteLine($"unknown verb '{w[0]}'; verbs: {Verbs}"); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentOutOfRangeException)
        {
            Console.WriteLine($"'{line}' lacks a number; verbs: {Verbs}");
        }
    }

    /// <summary>The active UI object that shows NAME as its button's label, else the one named NAME.</summary>
    public static GameObject Find(string name)
    {
        var ui = Engine.Live().Where(go => go.transform is RectTransform).ToArray();
        return ui.FirstOrDefault(go => go.GetComponent<Button>() != null && go.GetComponentInChildren<Text>()?.text == name)
            ?? ui.FirstOrDefault(go => go.name == name);
    }

    static void Key(string name, int frames)
    {
        if (!Enum.TryParse(name, true, out KeyCode key)) { Console.WriteLine($"no key '{name}'; keys: {string.Join(", ", Enum.GetNames<KeyCode>())}"); return; }
        for (int i = 0; i < frames; i++)
        {
            if (i == 0) Engine.keysPressed.Add(key);
            Engine.keysHeld.Add(key);
            Engine.Frame();
        }
    }

    static void Pointer(float x, float y)
    {
        Engine.pointerOver = null;
        Engine.mousePosition = new Vector3(x, y, 0);
    }

    /// <summary>The press frame on the UI object: the left button goes down with the pointer on it.</summary>
    static bool PressOn(string name)
    {
        GameObject target = Find(name);
        if (target == null) { Console.WriteLine($"no UI object '{name}' on the screen"); return false; }
        Engine.pointerOver = target;
        Engine.mousePressed.Add(0);
        Engine.Frame();
        return true;
    }

    /// <summary>The press frame, then the release frame, in which an interactable button is clicked.</summary>
    static void Press(string name)
    {
        if (!PressOn(name)) return;
        Engine.pointerEvent = PointerEvent.Release;
        Engine.Frame();
        Engine.pointerOver = null;
    }

    /// <summary>The press on the object, the drag's start there, the move into the world to X Y, and the drop there.</summary>
    static void Drag(string name, float x, float y)
    {
        if (!PressOn(name)) return;
        Engine.pointerEvent = PointerEvent.BeginDrag;
        Engine.Frame();
        Pointer(x, y);
        Engine.pointerEvent = PointerEvent.Drag;
        Engine.Frame();
        Engine.pointerEvent = PointerEvent.EndDrag;
        Engine.Frame();
    }

    static void Walk(float x, float z)
    {
        PlayerMovement movement = UnityEngine.Object.FindFirstObjectByType<PlayerMovement>();
        if (movement == null || !movement.enabled) { Console.WriteLine("the player can't walk now"); return; }
        movement.transform.position = new Vector3(x, movement.transform.position.y, z);
        Engine.Frame();
    }

    /// <summary>The scene as text, as the screen would show it.</summary>
    public static void Show()
    {
        Camera cam = Engine.ShowingCamera();
        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        foreach (GameObject root in Engine.Roots()) Show(root, "  ", cam);
        Console.WriteLine(cam == null ? "camera: none"
            : $"camera: {cam.name} at {cam.transform.position} rotation {cam.transform.eulerAngles} {(cam.orthographic ? "orthographic" : "perspective")}");
        Console.WriteLine($"cursor: {Cursor.lockState}, {(Cursor.visible ? "visible" : "hidden")}");
    }

    static void Show(GameObject go, string indent, Camera cam)
    {
        string line = indent + go.name + (go.activeSelf ? "" : " [off]");
        if (go.GetComponent<Text>() != null) line += $" \"{go.GetComponent<Text>().text}\"";
        if (go.GetComponent<TMP_Text>() != null) line += $" \"{go.GetComponent<TMP_Text>().text}\"";
        if (go.GetComponent<Button>() != null && !go.GetComponent<Button>().interactable) line += " [greyed]";
        if (!(go.transform is RectTransform))
        {
            line += $" at {go.transform.position} yaw {go.transform.eulerAngles.y:F0}";
            Collider box = go.GetComponent<Collider>();
            Vector3 s = cam == null || !go.activeInHierarchy ? Vector3.zero : cam.WorldToScreenPoint(box != null ? box.bounds.center : go.transform.position);
            if (s.z > 0 && s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height) line += $" screen ({s.x:F0}, {s.y:F0})";
        }
        Console.WriteLine(line);
        foreach (Transform child in go.transform) Show(child.gameObject, indent + "  ", cam);
    }
}
