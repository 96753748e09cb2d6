// The start: builds the Main scene and runs the player on commands from standard input, one a line.
using System;
using System.Globalization;
using System.Linq;
using Assets.scripts.GamePlay;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Scenes must be registered before Main loads; after each command the loop waits two frame
        /// times, so work the command started has run before the screen is read.
        /// </summary>
        public static void Main()
        {
            Scenes.Register();
            Player.LoadScene("Main");
            Player.Wait(2 * Player.FrameTime);
            Console.WriteLine("> " + Screens.Showing());
            string line;
            // Stops at the end of input (ReadLine returns null), on a line that trims to quit, or
            // once the player asks to quit.
            while (!Player.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var before = Screens.Showing();
                Console.WriteLine(Commands.Run(line.Trim()));
                Player.Wait(2 * Player.FrameTime);
                var after = Screens.Showing();
                // The scene summary prints only when it changed, so a command that opens or closes
                // nothing prints only its own answer.
                if (after != before)
                {
                    Console.WriteLine("> " + after);
                }
            }
        }
    }

    /// <summary>The typed commands; each answers with a line of what it did.</summary>
    public static class Commands
    {
        /// <summary>
        /// Splits on spaces and drops the empty words, so "  click   PlayButton " still gives click
        /// and PlayButton. A blank line answers with an empty string, and any exception from a
        /// command, such as a missing argument, a path not shown or a number that won't parse,
        /// becomes an error line and the loop goes on.
        /// </summary>
        public static string Run(string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return string.Empty;
            }
            try
            {
                return Run(words[0], words.Skip(1).ToArray());
            }
            catch (Exception e)
            {
                return "error: " + e.Message;
            }
        }

        private static string Run(string command, string[] args)
        {
            switch (command)
            {
                case "screen":
                    return Screens.Describe();
                case "click":
                    return Player.Click(Screens.Get<Button>(args[0])) ? "clicked " + args[0] : args[0] + " can't be clicked";
                case "toggle":
                    // Any second word other than on, off included, switches the toggle off.
                    Screens.Get<Toggle>(args[0]).isOn = args[1] == "on";
                    return args[0] + " " + args[1];
                case "slide":
                    Screens.Get<Slider>(args[0]).value = Number(args[1]);
                    // The value is read back after setting, so the slider's own limits show: on a
                    // slider from 1 to 4 with whole numbers, slide to 7 reports 4.
                    return args[0] + " = " + Screens.Get<Slider>(args[0]).value;
                case "key":
                    // Whatever follows key is ignored; the command only presses Escape.
                    Player.PressKey(KeyCode.Escape);
                    return "escape";
                case "event":
                    Screens.Find(args[0]).SendMessage(args[1]);
                    return args[1] + " sent to " + args[0];
                case "mouse":
                    Mouse(args[0], Number(args[1]), Number(args[2]));
                    return "mouse " + args[0];
                case "scroll":
                    Player.Scroll(Number(args[0]));
                    return "scrolled";
                case "touch":
                    // begin gives Began, end gives Ended, and any other word a move.
                    var phase = args[0] == "begin" ? TouchPhase.Began : args[0] == "end" ? TouchPhase.Ended : TouchPhase.Moved;
                    Player.Touch(new Touch(0, phase, Number(args[1]), Number(args[2])));
                    return "touch " + args[0];
                case "pieces":
                    return Pieces();
                case "set":
                    // With no value the variable is set to null, which removes it from the process
                    // environment.
                    Environment.SetEnvironmentVariable(args[0], args.Length > 1 ? args[1] : null);
                    return args[0] + " set";
                case "wait":
                    Player.Wait(Number(args[0]));
                    return "waited";
            }
            return "unknown command: " + command;
        }

        private static void Mouse(string action, float x, float y)
        {
            // Any action other than down or up counts as a move.
            if (action == "down")
            {
                Player.MouseDown(x, y);
            }
            else if (action == "up")
            {
                Player.MouseUp(x, y);
            }
            else
            {
                Player.MouseMove(x, y);
            }
        }

        private static float Number(string text)
        {
            // Invariant culture makes 0.5 parse the same whatever the machine's locale.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>Each piece with its place on the screen and its state.</summary>
        public static string Pieces()
        {
            var puzzle = UnityEngine.Object.FindObjectOfType<DemoJigsawPuzzle>();
            // With no active puzzle, or one without a camera, no piece can be placed on screen.
            if (puzzle == null || puzzle.Camera == null)
            {
                return "no puzzle";
            }
            return string.Join(Environment.NewLine, puzzle.Pieces.Select(p =>
            {
                // A line reads like 7 at (512, 300) turns 1 joined to 8,12: the piece's position
                // through the puzzle's camera rounded to whole pixels, its quarter turns, then
                // solved, its joined pieces and hidden where they apply.
                var screen = puzzle.Camera.WorldToScreenPoint(p.GameObject.transform.position);
                return string.Format(CultureInfo.InvariantCulture, "{0} at ({1:F0}, {2:F0}) turns {3}{4}{5}{6}", p.Id, screen.x, screen.y, p.Turns,
                    p.IsSolved ? " solved" : string.Empty,
                    p.HasAnyConnectedPiece ? " joined to " + string.Join(",", p.ConnectedPieceIds) : string.Empty,
                    p.GameObject.activeSelf ? string.Empty : " hidden");
            }));
        }
    }
}
