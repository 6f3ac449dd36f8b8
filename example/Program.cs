// The start: loads the first scene as the engine would, runs the frames at the game's frame rate and
// takes a player's hand from standard input, one line at a time:
//   <button name>          taps that button on the open screens
//   back                   presses Escape
//   drag X1 Y1 X2 Y2       drags across the screen (pixels, origin bottom left)
//   background             sends the application to the background and back
//   wait S                 runs S seconds
//   roll S [SPEED]         for S seconds the track holds the released ball at the panels' height and
//                          carries it along x (at 6 a second unless given), standing in for the panels'
//                          missing art and contacts; while the claw holds the ball, only the frames run
//   touch NAME             the ball meets the nearest active object named NAME (or a clone of it)
//   hit SPEED              the ball strikes the panel under it head-on at SPEED
//   set NAME VALUE         moves a slider to VALUE, a toggle on or off, a dropdown to an option (text or index)
//   friends N              N friends accept the next invitations
// After each line it prints the open screens. The log goes to standard error.
using System.Globalization;
using IxdaBex;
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
            case "roll" when words.Length is 2 or 3:
                Roll(F(1), words.Length == 3 ? F(2) : 6f);
                return "rolled " + words[1] + " s";
            case "touch" when words.Length == 2:
                return Touch(words[1]);
            case "hit" when words.Length == 2:
                var ball = BallGamePlayer.inst;
                var panel = Host.AllRoots().SelectMany(r => r.GetComponentsInChildren<LevelPanel>())
                    .OrderBy(p => Math.Abs(p.transform.position.x - ball.transform.position.x)).First();
                AtFixedStep(() => Host.Collide(ball.gameObject, panel.gameObject, new Vector3(0f, -F(1), 0f)));
                return "hit " + panel.name + " at " + words[1];
            case "set" when words.Length >= 3:
                var value = string.Join(" ", words.Skip(2));
                bool set = Host.SetControl(words[1], value);
                Host.RunSeconds(0.5f);
                return set ? "set " + words[1] + " to " + value : "no control " + words[1] + " for " + value;
            case "friends" when words.Length == 2:
                StandIn.Social.Network.NextInviteRecipients = int.Parse(words[1]);
                return words[1] + " friends accept the next invitations";
            default:
                var tapped = Host.Tap(line);
                Host.RunSeconds(1.5f);
                return tapped ? "tapped " + line : "no button " + line;
        }
    }

    /// <summary>Holds the released ball on the track, moving along x at speed, for that many seconds.</summary>
    public static void Roll(float seconds, float speed)
    {
        var body = BallGamePlayer.inst.RigidBody;
        for (int i = 0; i < seconds * Host.FrameRate; i++)
        {
            if (!body.isKinematic)
            {
                body.position = new Vector3(body.position.x, 0.5f, 0f);
                body.velocity = new Vector3(speed, 0f, 0f);
            }
            Host.RunFrame();
        }
    }

    /// <summary>Runs a frame whose fixed step ends with the contact, as the physics engine sends it.</summary>
    static void AtFixedStep(System.Action contact)
    {
        System.Action once = null;
        once = () => { Host.FixedStep -= once; contact(); };
        Host.FixedStep += once;
        Host.RunFrame();
    }

    /// <summary>
    /// The ball meets the nearest active collider named name or name(Clone), as the physics engine reports
    /// it: a trigger gets OnTriggerEnter, then OnTriggerStay, in the fixed steps of a short contact; a solid
    /// collider gets OnCollisionEnter; each to both sides.
    /// </summary>
    static string Touch(string name)
    {
        var ball = BallGamePlayer.inst.GetComponent<Collider>();
        var other = Host.AllRoots().SelectMany(r => r.GetComponentsInChildren<Collider>())
            .Where(c => c.name == name || c.name == name + "(Clone)")
            .OrderBy(c => (c.transform.position - ball.transform.position).sqrMagnitude).FirstOrDefault();
        if (other == null) return "no " + name + " in the loaded scenes";
        if (other.isTrigger)
        {
            int steps = 0;
            System.Action contact = () => Host.Trigger(ball, other, steps++ > 0);
            Host.FixedStep += contact;
            try { Host.RunSeconds(0.1f); }
            finally { Host.FixedStep -= contact; }
        }
        else
        {
            var moving = other.GetComponentInParent<Rigidbody>();
            AtFixedStep(() => Host.Collide(ball.gameObject, other.gameObject, BallGamePlayer.inst.RigidBody.velocity - (moving ? moving.velocity : Vector3.zero)));
        }
        return "touched " + other.name;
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
