/*
 * Runs the game from a console: Main starts the scene, and then each typed line is turned into
 * engine frames by Execute, which answers with the text that Screen reads off the UI. Execute
 * turns each command into input for the engine. A click invokes a button found by its label. Back
 * sends Escape. A swipe becomes touch frames through Swipe. A wait is a run of empty frames. Both
 * Screen and click go through Label, so a button can be clicked by exactly the name Screen prints
 * in brackets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds the scene, then plays the engine's part for typed lines until input ends or the
/// game quits. The first argument, when given, is the version check's address.
/// </summary>
public static class Program
{
    private static readonly string[] Directions = { "up", "down", "left", "right" };

    public static void Main(string[] args)
    {
        // With no argument, the scene starts with a null address.
        Scene.Start(args.Length > 0 ? args[0] : null);
        // One frame before the first print, so the screen shows the state after the first frame.
        Engine.Step();
        Console.WriteLine(Screen());

        string line;
        while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Execute(line));
        }
    }

    /// <summary>
    /// Runs one typed line and gives the screen after it, or the line's refusal.
    /// </summary>
    public static string Execute(string line)
    {
        // The line is split at the first space only, so "click Play Again" gives the argument
        // "Play Again".
        var words = line.Trim().Split(' ', 2);
        var argument = words.Length > 1 ? words[1].Trim() : string.Empty;
        float seconds;

        if (words[0] == "click")
        {
            // If several buttons share a label, the first one found is clicked.
            var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => Label(b) == argument);
            if (button == null)
            {
                return "No button \"" + argument + "\" on screen";
            }
            button.onClick.Invoke();
        }
        else if (words[0] == "back")
        {
            Engine.Step(KeyCode.Escape);
        }
        else if (words[0] == "swipe" && Directions.Contains(argument))
        {
            Swipe(argument);
        }
        else if (words[0] == "wait" && float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            // Sixty frames a second, rounded: "wait 0.5" steps 30 frames.
            for (var frame = 0; frame < Math.Round(seconds * 60); frame++)
            {
                Engine.Step();
            }
        }
        else
        {
            return "Unknown: \"" + line + "\"; type click NAME, back, swipe up|down|left|right or wait SECONDS";
        }

        return Screen();
    }

    public static string Screen()
    {
        var lines = new List<string>();
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            // Texts that belong to a button are left out here, because the button line below shows
            // them as labels.
            if (text.GetComponent<Button>() == null)
            {
                lines.Add("| " + text.name + ": " + text.text);
            }
        }
        lines.Add("| " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<Button>().Select(b => "[" + Label(b) + "]")));
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// One touch gesture: the finger comes down, moves twice, then lifts.
    /// </summary>
    private static void Swipe(string direction)
    {
        var index = Array.IndexOf(Directions, direction);
        // Each frame moves the touch 40 units along the chosen axis: up is (0, 40), down is (0,
        // -40), left is (-40, 0) and right is (40, 0).
        var step = new Vector2(new[] { 0, 0, -40, 40 }[index], new[] { 40, -40, 0, 0 }[index]);
        for (var frame = 0; frame < 3; frame++)
        {
            // The touch starts at (200, 400). For "right" it then goes to (240, 400) and (280,
            // 400).
            var touch = new Touch { position = new Vector2(200 + step.x * frame, 400 + step.y * frame) };
            // The first frame has no delta because the finger has only just come down.
            touch.deltaPosition = frame == 0 ? default(Vector2) : step;
            Engine.Step(KeyCode.None, touch);
        }
        // A frame without a touch lifts the finger and ends the gesture.
        Engine.Step();
    }

    private static string Label(Button button)
    {
        var text = button.GetComponent<Text>();
        // A button with no Text on it is labelled by its object name.
        return text == null ? button.name : text.text;
    }
}
