/*
 * Drives the game from text commands, one per line of standard input, until input ends. Main
 * registers the scenes, loads Splash and steps the loop once before reading. Each line is split
 * into at most three words: a command, an object name or number, and the rest, which keeps its
 * spaces. "wait" runs the loop for the given seconds and prints Status; "touch" and "release"
 * press and lift a simulated touch; "click", "type" and "show" act on an object found by name. Any
 * exception is printed with its line, and reading carries on.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Unity's part: loads the Splash scene, then runs the commands of standard input, one a line.
public static class Program
{
    /// <summary>
    /// Holds the last touch position so that a release lifts the touch where it was pressed.
    /// </summary>
    static Vector3 touch;

    public static void Main()
    {
        // The invariant culture makes float.Parse and the "0.00" formats use a dot as the decimal
        // separator, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        SceneManager.LoadScene("Splash");
        PlayerLoop.Step();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // With a limit of 3, "type inp_review so much fun" gives "type", "inp_review" and "so
            // much fun". Empty entries from repeated spaces are dropped. Blank lines and lines
            // starting with "#" are skipped.
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            // Errors such as a bad number from float.Parse or an unknown name from Find are
            // reported as "! line: message", and the next line is still read.
            try { Run(words); }
            catch (Exception e) { Console.WriteLine("! " + line + ": " + e.Message); }
        }
    }

    static void Run(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                PlayerLoop.Run(float.Parse(words[1]));
                Console.WriteLine(Status());
                break;
            case "touch":
                // The two numbers are X and Y; Z stays 0.
                touch = new Vector3(float.Parse(words[1]), float.Parse(words[2]));
                Input.SetTouch(true, touch);
                break;
            case "release":
                Input.SetTouch(false, touch);
                break;
            case "click":
                Click(Find(words[1]));
                break;
            case "type":
                // With no third word, the field is set to empty text.
                Type(Find(words[1]), words.Length > 2 ? words[2] : "");
                break;
            case "show":
                Console.WriteLine(Show(Find(words[1])));
                break;
            default:
                Console.WriteLine("! unknown command " + words[0]);
                break;
        }
    }

    // A tap: pointer down and up on a CustomButton, a click on a Button.
    public static void Click(GameObject target)
    {
        var graphic = target.GetComponent<Graphic>();
        // A disabled Graphic means the target was hidden, as Hide in GameScene does, so the click
        // is refused with a message.
        if (graphic != null && !graphic.enabled)
        {
            Console.WriteLine("! " + target.name + " is not shown");
            return;
        }
        var pointer = new PointerEventData(EventSystem.current);
        var custom = target.GetComponent<CustomButton>();
        if (custom != null)
        {
            custom.OnPointerDown(pointer);
            custom.OnPointerUp(pointer);
        }
        else target.GetComponent<Button>().OnPointerClick(pointer);
    }

    // Typing into an input field, then ending the edit.
    public static void Type(GameObject target, string text)
    {
        var input = target.GetComponent<InputField>();
        // A non-interactable field is left unchanged without any message.
        if (!input.interactable) return;
        input.text = text;
        // End-edit listeners wired in GameScene with an argument receive their stored InputField,
        // not this string.
        input.onEndEdit.Invoke(input.text);
    }

    // An object by name or path, active ones first, then inactive ones by name.
    public static GameObject Find(string name) =>
        GameObject.Find(name) ?? UnityEngine.Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject).FirstOrDefault(g => g.name == name)
        ?? throw new ArgumentException("no object " + name);

    public static string Status()
    {
        // Before the Game scene is built, or while GameManager.instance is null, only the scene
        // name is printed.
        if (Scenes.current != "Game" || GameManager.instance == null) return "scene=" + Scenes.current;
        var level = GameManager.instance.levelGenerator;
        // The player is the first agent controller, as GameScene adds it first.
        var player = level.agentControllers[0];
        return string.Format("scene=Game running={0} player={1} level={2} fill={3:0.00} objects={4} holes={5} agents={6}",
            GameManager.isRunning, player.transform.position, player.playerLevel, player.objectFillImage.fillAmount,
            level.objects.Count, level.holes.Count, level.agentControllers.Count);
    }

    static string Show(GameObject target)
    {
        // Each component found adds its own part. For example, an object with both an Image and a
        // Button prints its sprite, alpha, fill and enabled state, then interactable. A missing
        // sprite prints nothing after "sprite=".
        string shown = target.name + ": active=" + target.activeInHierarchy;
        var text = target.GetComponent<Text>();
        if (text != null) shown += " text=\"" + text.text + "\"";
        var mesh = target.GetComponent<TextMesh>();
        if (mesh != null) shown += " text=\"" + mesh.text + "\"";
        var image = target.GetComponent<Image>();
        if (image != null) shown += " sprite=" + image.sprite?.name + " alpha=" + image.color.a.ToString("0.00") + " fill=" + image.fillAmount.ToString("0.00") + " enabled=" + image.enabled;
        var sprite = target.GetComponent<SpriteRenderer>();
        if (sprite != null) shown += " color=" + sprite.color;
        var input = target.GetComponent<InputField>();
        if (input != null) shown += " text=\"" + input.text + "\"";
        var selectable = target.GetComponent<Selectable>();
        if (selectable != null) shown += " interactable=" + selectable.interactable;
        var custom = target.GetComponent<CustomButton>();
        if (custom != null) shown += " interactable=" + custom.interactable;
        return shown;
    }
}
