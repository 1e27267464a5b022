// The host: plays the part of the Unity player. It registers the game's scenes and prefabs, starts
// at the Login scene, then reads one command a line and runs the frames it asks for.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Reset comes first so a new Host keeps no objects, scenes or service state from an earlier
    /// one. The path is set before Engine.Start, because Start builds Login and runs its Awake and
    /// OnEnable at once. Frames(1) then gives Login its Start and first Update.
    /// </summary>
    public Host(string persistentDataPath)
    {
        Engine.Reset();
        Application.persistentDataPath = persistentDataPath;
        Scenes.Register();
        Engine.Start("Login");
        Frames(1);
    }

    public static void Main()
    {
        var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
        // An unset or empty PERSISTENT_DATA_PATH falls back to a .adventure folder under the
        // user's home folder.
        var host = new Host(string.IsNullOrEmpty(path) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".adventure") : path);
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null) host.Do(line);
    }

    /// <summary>The active object of that name, or null.</summary>
    public GameObject Find(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);

    /// <summary>
    /// Stops as soon as Engine.quit is set, so a quit on the second of five frames leaves three
    /// unrun.
    /// </summary>
    public void Frames(int count)
    {
        for (int i = 0; i < count && !Engine.quit; i++) Engine.Frame();
    }

    public void Do(string line)
    {
        // Runs of spaces give no empty words, so "click  LogIn" still has two.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // Reads an optional count: for "key W 5", Count(2, 1) gives 5, and for "key W" it gives 1;
        // a non-integer word makes int.Parse throw.
        int Count(int at, int otherwise) => words.Length > at ? int.Parse(words[at]) : otherwise;
        GameObject target = null;
        // click and type always need an active object of that name, while show needs one only when
        // a name follows.
        if (words[0] is "click" or "type" || words[0] == "show" && words.Length > 1)
        {
            target = words.Length > 1 ? Find(words[1]) : null;
            if (target == null) { Console.WriteLine("no active object named " + (words.Length > 1 ? words[1] : "(none)")); return; }
        }
        switch (words[0])
        {
            case "click":
                // A Button is tried first. A pointer click goes through Engine.Safely, so its
                // exception is printed and the host goes on.
                if (target.GetComponent<Button>() is Button button) button.onClick.Invoke();
                else if (target.GetComponent<IPointerClickHandler>() is IPointerClickHandler handler) Engine.Safely(() => handler.OnPointerClick(new PointerEventData()));
                else { Console.WriteLine(words[1] + " cannot be clicked"); return; }
                Frames(1);
                break;
            case "type":
                var field = target.GetComponent<InputField>();
                if (field == null) { Console.WriteLine(words[1] + " is not an input field"); return; }
                // Imitates a user edit in this order: focus, whole text, deselect, then onEndEdit
                // with the final text. Later words are joined with single spaces, so "type Email a
                // b" sets "a b".
                field.ActivateInputField();
                field.text = string.Join(" ", words.Skip(2));
                UnityEngine.Object.FindObjectOfType<EventSystem>()?.SetSelectedGameObject(null);
                field.onEndEdit.Invoke(field.text);
                Frames(1);
                break;
            case "key":
                // Key names are KeyCode members joined by '+': "key LeftShift+W 10" holds both for
                // ten frames. The extra frame after the release lets code that compares with the
                // last frame's keys see the key go up.
                foreach (var key in words[1].Split('+')) Input.held.Add(Enum.Parse<KeyCode>(key));
                Frames(Count(2, 1));
                Input.held.Clear();
                Frames(1);
                break;
            case "drag":
                // Mouse button 1 stays held with fixed axis deltas for the count of frames,
                // default 1.
                Input.mouseHeld.Add(1);
                Input.axes["Mouse X"] = float.Parse(words[1]);
                Input.axes["Mouse Y"] = float.Parse(words[2]);
                Frames(Count(3, 1));
                Input.mouseHeld.Clear();
                Input.axes.Clear();
                break;
            case "scroll":
                Input.axes["Mouse ScrollWheel"] = float.Parse(words[1]);
                Frames(1);
                Input.axes.Clear();
                break;
            case "wait":
                // Seconds become frames of Engine.Step: "wait 1" gives 1 / 0.02 = 50, and "wait
                // 0.03" gives 1.5, which rounds up to 2. The small subtraction keeps a quotient
                // like 50.0000001 from becoming 51. A zero or negative wait runs no frame.
                Frames((int)Math.Ceiling(double.Parse(words[1]) / Engine.Step - 1e-6));
                break;
            case "show":
                if (target != null) Console.WriteLine(Describe(target));
                else
                {
                    Console.WriteLine("scene: " + Engine.scene);
                    foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>()) Console.WriteLine(text.name + ": " + text.text);
                }
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    /// <summary>
    /// The renderer and camera parts appear only when those components exist.
    /// </summary>
    static string Describe(GameObject g)
    {
        var renderer = g.GetComponent<Renderer>();
        var camera = g.GetComponent<Camera>();
        return g.name + ": position " + g.transform.position + " forward " + g.transform.forward + " active " + g.activeInHierarchy
            + (renderer == null ? "" : " renderer " + (renderer.enabled ? "on" : "off") + " colour " + renderer.material.GetColor("_Color"))
            + (camera == null ? "" : " camera " + (camera.enabled ? "on" : "off"));
    }
}
