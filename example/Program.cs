// The start: loads the first scene as the engine would, runs the frames at the game's frame rate and
// takes a player's hand from standard input, one line at a time:
//   <button name>          taps that button on the open screens
//   back                   presses Escape
//   drag X1 Y1 X2 Y2       drags across the screen (pixels, origin bottom left)
//   background             sends the application to the background and back
//   wait S                 runs S seconds
// After each line it prints the open screens. The log goes to standard error.
using System.Globalization;
using StandIn;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Start();
        Host.RunSeconds(3f);
        Console.WriteLine(Host.DescribeScreens());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            Console.WriteLine("> " + line);
            Console.WriteLine(Do(line));
            Console.WriteLine(Host.DescribeScreens());
        }
        Host.RunSeconds(3f);
        Console.WriteLine(Host.DescribeScreens());
    }

    /// <summary>Carries out one line of input and runs the frames after it.</summary>
    public static string Do(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "back":
                Host.PressKey(KeyCode.Escape);
                Host.RunSeconds(1f);
                return "pressed back";
            case "background":
                Host.PauseApplication(true);
                Host.RunFrame();
                Host.PauseApplication(false);
                Host.RunSeconds(1f);
                return "went to the background and back";
            case "wait" when words.Length == 2:
                Host.RunSeconds(F(1));
                return "waited " + words[1] + " s";
            case "drag" when words.Length == 5:
                Drag(new Vector2(F(1), F(2)), new Vector2(F(3), F(4)));
                Host.RunSeconds(0.5f);
                return "dragged";
            default:
                var tapped = Host.Tap(line);
                Host.RunSeconds(1.5f);
                return tapped ? "tapped " + line : "no button " + line;
        }
    }

    /// <summary>Presses at one point, moves to the other over a few frames and lets go.</summary>
    public static void Drag(Vector2 from, Vector2 to)
    {
        const int steps = 6;
        for (int i = 0; i <= steps; i++)
        {
            Host.SetMouse(Vector2.Lerp(from, to, i / (float)steps), true);
            Host.RunFrame();
        }
        Host.SetMouse(to, false);
        Host.RunFrame();
    }
}
