/*
 * Builds the game logic's scene in code and wires one listener to all of its events. Create puts
 * every manager on a single GameObject, so the root it returns is where Listen and the host find
 * GLEventsHandler and GLCommandsHandler. Listen must be given that same root. It subscribes
 * through the IGLEvents interface, so every event declared there is reported without any per-event
 * code.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

using UnityEngine;

using SOLLETRO;
using SOLLETRO.Localization;
using Lib.Utils.Timer;

using Quiz.GameLogic.Accounts;
using Quiz.GameLogic.Achievements;
using Quiz.GameLogic.Challenges;
using Quiz.GameLogic.Social;
using Quiz.GameLogic.States;

namespace QuizExample
{
    /// <summary>
    /// What the Unity scene holds for the game logic, built the way the scene would build it.
    /// </summary>
    public static class Scene
    {
        public static GameObject Create()
        {
            GameObject root = new GameObject("GameLogic");
            root.AddComponent<GameManager>();
            root.AddComponent<Localize>();
            root.AddComponent<TimerUtil>();
            root.AddComponent<GLAccountsNetwork>();
            root.AddComponent<GLChallengesNetwork>();
            root.AddComponent<GLProfileManager>();
            root.AddComponent<GLStatesManager>();
            root.AddComponent<GLChallengeHandler>();
            root.AddComponent<GLRoundHandler>();
            root.AddComponent<GLPlaylistsManager>();
            root.AddComponent<GLAchievements>();
            root.AddComponent<GLAvatarManager>();
            root.AddComponent<GLLeaderboard>();
            root.AddComponent<GLFacebookManager>();
            root.AddComponent<GLHEY>();
            root.AddComponent<GLLogger>();
            root.AddComponent<GLCommandsHandler>();
            root.AddComponent<GLEventsHandler>();
            return root;
        }

        /// <summary>
        /// Hands every IGLEvents event of the scene to the listener, with its name and arguments.
        /// </summary>
        public static void Listen(GameObject scene, Action<string, object[]> listener)
        {
            GLEventsHandler events = scene.GetComponent<GLEventsHandler>();
            foreach (EventInfo info in typeof(IGLEvents).GetEvents())
            {
                Type handlerType = info.EventHandlerType;
                // Each event has its own delegate type, so a handler of exactly that type is
                // built, with one parameter for each parameter of its Invoke method, of the same
                // type.
                ParameterExpression[] parameters = Array.ConvertAll(handlerType.GetMethod("Invoke").GetParameters(), p => Expression.Parameter(p.ParameterType, p.Name));
                // The body calls listener(eventName, new object[] { args }), boxing each argument;
                // an event with no parameters passes an empty array.
                Expression call = Expression.Invoke(Expression.Constant(listener), Expression.Constant(info.Name),
                    Expression.NewArrayInit(typeof(object), Array.ConvertAll(parameters, p => (Expression)Expression.Convert(p, typeof(object)))));
                // The lambda is compiled to the event's own delegate type so that AddEventHandler
                // accepts it; a delegate of any other type would be rejected.
                info.AddEventHandler(events, Expression.Lambda(handlerType, call, parameters).Compile());
            }
        }
    }
}
