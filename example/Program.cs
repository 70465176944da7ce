/*
 * Hosts the game logic as a console program. The main loop runs each standard-input line as an
 * IGLCommands call, steps the engine in real time and prints every IGLEvents event with its
 * arguments. A background thread only reads lines into a shared queue; the main thread alone runs
 * commands and frames, so a command always runs between two frames. Run finds the command by
 * reflection and uses Convert to turn each word into its parameter type, while Describe turns
 * event arguments into text.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

using UnityEngine;

using SOLLETRO.Utils;

using Quiz.GameLogic.Challenges;
using Quiz.GameLogic.States;

namespace QuizExample
{
    /// <summary>
    /// The host: runs the scene's frames in real time, turns each line of standard input into an
    /// IGLCommands call and prints every IGLEvents event on one line.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Pause between frames. Thread.Sleep gets (int)(1000 / 30) = 33 ms.
        /// </summary>
        private const float FRAME = 1f / 30f;

        /// <summary>
        /// After input ends, frames keep running this long so the events caused by the last
        /// commands are still printed.
        /// </summary>
        private const float SECONDS_AFTER_INPUT = 3f;

        public static void Main(string[] args)
        {
            GameObject scene = Scene.Create();
            Scene.Listen(scene, (name, values) => Console.WriteLine(name + Describe(values)));
            GLCommandsHandler commands = scene.GetComponent<GLCommandsHandler>();

            // Filled by the reader thread and drained by the main loop; a concurrent queue lets
            // both threads use it without a lock.
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            bool inputEnded = false;
            // Console.ReadLine blocks, so reading runs on its own thread and the loop keeps
            // stepping frames while it waits for input.
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Enqueue(line);
                // Set once standard input is closed; the queue may still hold lines at that point.
                inputEnded = true;
            });
            // A background thread does not keep the process alive, so a ReadLine that is still
            // blocked at exit cannot stop the program from ending.
            reader.IsBackground = true;
            reader.Start();

            Stopwatch clock = Stopwatch.StartNew();
            double last = 0, endedAt = -1;
            while (!Application.quitRequested)
            {
                string line;
                // Every queued line runs before the next frame, in the order it was read.
                while (lines.TryDequeue(out line))
                    Run(commands, line.Trim());
                double now = clock.Elapsed.TotalSeconds;
                // The engine gets the measured time since the previous step, not FRAME, so game
                // timers follow real time even when a frame or a command runs long.
                EngineLoop.Step((float)(now - last));
                last = now;
                if (inputEnded && lines.IsEmpty)
                {
                    // endedAt records the first pass with no input left, and the loop stops on the
                    // first pass more than SECONDS_AFTER_INPUT later. For example, if input closes
                    // at 5.0 s, the loop ends on the first pass after 8.0 s.
                    if (endedAt < 0)
                        endedAt = now;
                    else if (now - endedAt > SECONDS_AFTER_INPUT)
                        break;
                }
                Thread.Sleep((int)(FRAME * 1000));
            }
        }

        /// <summary>
        /// Runs one input line: `pause`, `resume`, or `Name arg ...`, the last argument taking the
        /// rest of the line.
        /// </summary>
        public static void Run(IGLCommands commands, string line)
        {
            if (line.Length == 0)
                return;
            // These two words are not IGLCommands methods. They broadcast OnApplicationPause with
            // true for pause and false for resume.
            if (line == "pause" || line == "resume")
            {
                EngineLoop.Broadcast("OnApplicationPause", line == "pause");
                return;
            }
            // The first word must match a method name exactly, case included.
            string name = line.Split(' ')[0];
            // Every method with that name is tried. An overload whose arguments fail to convert is
            // skipped, so GetLeaderboard accepts a playlist code or else a Leaderboard name.
            foreach (MethodInfo method in typeof(IGLCommands).GetMethods())
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (method.Name != name)
                    continue;
                // The rest of the line is split into at most as many words as the method has
                // parameters, so the last word takes the remainder: "Login ann my pass" gives
                // "ann" and "my pass". A method with no parameters ignores any trailing words.
                string[] words = parameters.Length == 0 ? new string[0] : line.Substring(name.Length).Trim().Split(new[] { ' ' }, parameters.Length);
                // With no argument given, Split still returns one empty word. Only a string
                // parameter accepts it, so "SearchAccount" on its own searches for an empty
                // keyword.
                if (words.Length == 1 && parameters.Length == 1 && words[0].Length == 0 && parameters[0].ParameterType != typeof(string))
                    continue;
                if (words.Length != parameters.Length)
                    continue;
                object[] values = new object[words.Length];
                try
                {
                    for (int i = 0; i < words.Length; i++)
                        values[i] = Convert(words[i], parameters[i].ParameterType);
                }
                catch (Exception)
                {
                    // If a word cannot be converted, the next overload is tried; if no overload
                    // fits, the line is reported as an unknown command.
                    continue;
                }
                try
                {
                    // An exception thrown inside the command arrives wrapped in
                    // TargetInvocationException.
                    method.Invoke(commands, values);
                }
                catch (TargetInvocationException e)
                {
                    // As Unity does: the exception is logged and the game goes on.
                    UnityEngine.Debug.LogError(e.InnerException);
                }
                // Only the first overload whose arguments convert is run.
                return;
            }
            Console.WriteLine("Unknown command: " + line);
        }

        private static object Convert(string word, Type type)
        {
            // A Challenge argument is an id looked up in the loaded challenges list. A missing id
            // throws, which makes Run try the next overload.
            if (type == typeof(Challenge))
                return GLStatesManager.instance.ChallengesList.Find(c => c.m_id == long.Parse(word)) ?? throw new ArgumentException(word);
            if (type == typeof(Playlist))
                return GLPlaylistsManager.instance.GetPlaylistByCode(word) ?? throw new ArgumentException(word);
            // An enum value is given by its name (case must match) or by its number.
            if (type.IsEnum)
                return Enum.Parse(type, word);
            // Uses the invariant culture, so a float such as 0.5 is written with a dot whatever
            // the system locale.
            return System.Convert.ChangeType(word, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static string Describe(object[] values)
        {
            string text = string.Empty;
            foreach (object value in values)
            {
                // Each value is written after a space: null as "null", plain values as text,
                // engine objects by their name, AuthenticatedEventArgs flattened to its Player and
                // IsNew, and anything else as JSON. An event with no arguments prints its name
                // alone.
                if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
                    text += " " + (value ?? "null");
                else if (value is UnityEngine.Object)
                    text += " " + ((UnityEngine.Object)value).name;
                else if (value is AuthenticatedEventArgs)
                    text += Describe(new object[] { ((AuthenticatedEventArgs)value).Player, ((AuthenticatedEventArgs)value).IsNew });
                else
                    text += " " + JSONCoder.Serialize(value, string.Empty, null);
            }
            return text;
        }
    }
}
