using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using UnityEngine;

using Quiz.GameLogic.Challenges;
using Quiz.GameLogic.States;
using QuizExample;
using QuizServer;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Quiz.Tests
{
    /// <summary>
    /// One run of the program as the example starts it: the scene, its events in order, and
    /// commands typed as the example reads them. Saved data go to a folder of the test's own.
    /// </summary>
    public class Game
    {
        public readonly List<KeyValuePair<string, object[]>> m_events = new List<KeyValuePair<string, object[]>>();

        public GameObject m_scene;

        private int m_cursor;

        static Game()
        {
            // Two cores: without spare pool threads the server's and the client's requests stall.
            ThreadPool.SetMinThreads(32, 32);
        }

        /// <summary>
        /// Starts the server stand-in on a free port and points QUIZ_SERVER at it.
        /// </summary>
        public static Server StartServer()
        {
            Server server = new Server();
            server.Start(Server.FreePort());
            Environment.SetEnvironmentVariable("QUIZ_SERVER", "http://127.0.0.1:" + server.Port);
            return server;
        }

        public static string NewDataPath()
        {
            string path = Path.Combine(Path.GetTempPath(), "quiz-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        public Game(string dataPath)
        {
            Environment.SetEnvironmentVariable("QUIZ_DATA_PATH", dataPath);
            EngineLoop.Reset();
            m_scene = Scene.Create();
            Scene.Listen(m_scene, (name, args) => m_events.Add(new KeyValuePair<string, object[]>(name, args)));
            Step(1);
        }

        public void Run(string line)
        {
            Program.Run(m_scene.GetComponent<GLCommandsHandler>(), line);
        }

        public void Step(int frames, float delta = 0.05f)
        {
            for (int i = 0; i < frames; i++)
                EngineLoop.Step(delta);
        }

        /// <summary>
        /// Runs frames until the event is raised after the last one waited for, and gives its
        /// arguments; fails after the given game seconds.
        /// </summary>
        public object[] WaitFor(string name, float seconds = 10f)
        {
            for (float time = 0f; time <= seconds; time += 0.05f)
            {
                for (; m_cursor < m_events.Count; m_cursor++)
                {
                    if (m_events[m_cursor].Key == name)
                        return m_events[m_cursor++].Value;
                }
                EngineLoop.Step(0.05f);
                Thread.Sleep(5);
            }
            throw new Xunit.Sdk.XunitException("No " + name + " within " + seconds + "s; events: " + string.Join(", ", m_events.ConvertAll(e => e.Key)));
        }

        /// <summary>
        /// A launch with the player signed in by the command (SaveAccount or Login).
        /// </summary>
        public static Game SignIn(string data, string command)
        {
            Game game = new Game(data);
            game.Run(command);
            game.WaitFor("Authenticated");
            game.WaitFor("ChallengesListChanged");
            return game;
        }

        /// <summary>
        /// Runs the command (if any), then frames until the challenges server has answered the
        /// action, which raises no game event of its own.
        /// </summary>
        public void RunUntilAnswered(string command, string action)
        {
            bool answered = false;
            ResponseHandler handler = response => answered |= response.m_what == action;
            GLChallengesNetwork.instance.ResponseReceived += handler;
            if (command != null)
                Run(command);
            for (int i = 0; i < 1000 && !answered; i++)
            {
                Step(1);
                Thread.Sleep(10);
            }
            GLChallengesNetwork.instance.ResponseReceived -= handler;
            Xunit.Assert.True(answered, "No answer to " + action);
        }

        /// <summary>
        /// Loads and plays the current round, each question answered at once: the first ones
        /// right, the others wrong. A mini-game ignores the answer and ends by itself.
        /// </summary>
        public Round PlayRound(int right)
        {
            Run("LoadChallenge");
            WaitFor("RoundLoaded");
            Run("StartRound");
            for (int number = 1; number <= 5; number++)
            {
                Question question = (Question)WaitFor("QuestionChanged")[0];
                Run("AnswerQuestion " + (number <= right ? question.m_answer : question.m_option1));
                WaitFor("QuestionAnswered", 30f);
            }
            return (Round)WaitFor("RoundEnded")[0];
        }

        /// <summary>
        /// The arguments of the last such event raised.
        /// </summary>
        public object[] Last(string name)
        {
            return m_events.Last(e => e.Key == name).Value;
        }

        public bool Raised(string name)
        {
            return m_events.Exists(e => e.Key == name);
        }
    }
}
