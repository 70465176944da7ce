/*
 * Turns game events into log lines. VAwake hooks anonymous handlers onto events of the profile,
 * states, playlists, challenge, round, achievements and the two network singletons. Each handler
 * formats a message and passes it either to LogInfo/LogWarning or straight to Write.
 * LogInfo/LogWarning act only in debug builds, forwarding to GameManager's console logging and
 * then to Write. Write appends each line, with a timestamp and frame number, to a file named "log"
 * in the persistent data folder.
 */
using SOLLETRO;
using Quiz.GameLogic.Accounts;
using Quiz.GameLogic.Achievements;
using Quiz.GameLogic.Challenges;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Quiz.GameLogic.States
{
    public class GLLogger : GameBehaviour
    {
        /// <summary>
        /// Every singleton's instance is dereferenced here, so each must already be set when this
        /// runs. The handlers are anonymous delegates, so this method keeps no reference to them.
        /// </summary>
        internal override void VAwake()
        {
            // Most handlers pass their source manager as the Unity context object, so a console
            // entry can be traced back to that object.
            GLProfileManager.instance.ProfileChanged += delegate(Player profile)
            {
                LogInfo("STATE: Player's profile changed to " + profile.m_login + ".", GLProfileManager.instance);
            };
            GLStatesManager.instance.OpponentSelected += delegate(Player opponent)
            {
                LogInfo("STATE: Opponent " + opponent + " selected.", GLProfileManager.instance);
            };
            GLStatesManager.instance.PlaylistSelected += delegate(Playlist playlist)
            {
                LogInfo("STATE: Playlist " + playlist.m_code + " selected.", GLProfileManager.instance);
            };
            GLStatesManager.instance.GameInizialized += delegate
            {
                LogInfo("STATE: Game is ready.", GLProfileManager.instance);
            };
            GLPlaylistsManager.instance.PlaylistsChanged += delegate(List<Playlist> playlists)
            {
                LogInfo("PLAYLIST: Playlists list changed - got " + playlists.Count + ".", GLPlaylistsManager.instance);
            };
            GLPlaylistsManager.instance.DownloadStarted += delegate(Playlist playlist)
            {
                LogInfo("PLAYLIST: Download of playlist " + playlist.m_code + " started.", GLPlaylistsManager.instance);
            };
            GLPlaylistsManager.instance.DownloadEnded += delegate(Playlist playlist)
            {
                LogInfo("PLAYLIST: Download of playlist " + playlist.m_code + " ended.", GLPlaylistsManager.instance);
            };
            GLPlaylistsManager.instance.DownloadCancelled += delegate
            {
                LogInfo("PLAYLIST: Download cancelled.", GLPlaylistsManager.instance);
            };
            GLPlaylistsManager.instance.DownloadStateChanged += delegate(int state)
            {
                LogInfo("PLAYLIST: State of download changed to " + state + ".", GLPlaylistsManager.instance);
            };
            // Challenge initialization is logged by game mode, while the later challenge events
            // are logged by the challenge's id.
            GLChallengeHandler.instance.ChallengeInitialized += delegate(Challenge challenge)
            {
                LogInfo("CHALLENGE: Challenge mode " + challenge.m_gameMode + " initialized.", GLChallengeHandler.instance);
            };
            GLChallengeHandler.instance.ChallengeAborted += delegate
            {
                LogInfo("CHALLENGE: Challenge aborted.", GLChallengeHandler.instance);
            };
            GLChallengeHandler.instance.ChallengeReady += delegate(Challenge challenge)
            {
                LogInfo("CHALLENGE: Challenge " + challenge.m_id + " ready.", GLChallengeHandler.instance);
            };
            GLChallengeHandler.instance.ChallengeStarted += delegate(Challenge challenge)
            {
                LogInfo("CHALLENGE: Challenge " + challenge.m_id + " started.", GLChallengeHandler.instance);
            };
            GLChallengeHandler.instance.ChallengeEnded += delegate(Challenge challenge)
            {
                LogInfo("CHALLENGE: Challenge " + challenge.m_id + " ended.", GLChallengeHandler.instance);
            };
            GLChallengeHandler.instance.ChallengeEntered += delegate(Challenge challenge)
            {
                LogInfo("CHALLENGE: Challenge " + challenge.m_id + " entered", GLChallengeHandler.instance);
            };
            GLChallengeHandler.instance.ChallengeLeft += delegate(Challenge challenge)
            {
                LogInfo("CHALLENGE: Challenge " + challenge.m_id + " left.", GLChallengeHandler.instance);
            };
            // Round events are raised by GLRoundHandler but logged with GLChallengeHandler as
            // their context, under the same CHALLENGE prefix.
            GLRoundHandler.instance.RoundStarted += delegate(Round round)
            {
                LogInfo("CHALLENGE: Round " + round.m_number + " started.", GLChallengeHandler.instance);
            };
            GLRoundHandler.instance.RoundLoaded += delegate(Round round)
            {
                LogInfo("CHALLENGE: Round " + round.m_number + " loaded.", GLChallengeHandler.instance);
            };
            GLRoundHandler.instance.RoundEnded += delegate(Round round)
            {
                LogInfo("CHALLENGE: Round " + round.m_number + " ended.", GLChallengeHandler.instance);
            };
            // The answer details are not included in the log line; only the fact that a question
            // was answered is recorded.
            GLRoundHandler.instance.QuestionAnswered += delegate(bool miniChallenge, bool success, int score, string givenAnswer, string trueAnswer)
            {
                LogInfo("CHALLENGE: Question answered.", GLChallengeHandler.instance);
            };
            GLRoundHandler.instance.QuestionChanged += delegate(Question question)
            {
                LogInfo("CHALLENGE: Question generated.", GLChallengeHandler.instance);
            };
            GLAchievements.instance.AchievementsListChanged += delegate(List<Achievement> achievements)
            {
                LogInfo("ACHIEVEMENTS: Achievements list changed.", GLAchievements.instance);
            };
            GLAchievements.instance.AchievementsUnlocked += delegate(List<Achievement> achievements)
            {
                LogInfo("ACHIEVEMENTS: Achievements unlocked.", GLAchievements.instance);
            };
            // Network errors are logged as warnings with the code first; for example, code 3 with
            // message "timeout" gives "NETWORK: 3 - timeout".
            GLAccountsNetwork.instance.NetworkError += delegate(string message, int errorCode)
            {
                LogWarning("NETWORK: " + errorCode + " - " + message, GLAccountsNetwork.instance);
            };
            // Sent requests call Write directly, skipping LogInfo's debug-build check, so these
            // lines go to the file in every build and never reach the console.
            GLAccountsNetwork.instance.RequestSent += delegate(Request request)
            {
                Write("NETWORK: request " + request.m_action + " sent.");
            };
            GLChallengesNetwork.instance.NetworkError += delegate(string message, int errorCode)
            {
                LogWarning("NETWORK: " + errorCode + " - " + message, GLChallengesNetwork.instance);
            };
            GLChallengesNetwork.instance.RequestSent += delegate(Request request)
            {
                Write("NETWORK: request " + request.m_action + " sent.");
            };
            // Only success and error responses are logged. A null type, or any other type,
            // produces no output at all.
            GLAccountsNetwork.instance.ResponseReceived += delegate(Response response)
            {
                string type = response.m_type;
                if (type != null)
                {
                    if (type == Response.TYPE_SUCCESS)
                    {
                        LogInfo("NETWORK ACCOUNTS: Successful response received. " + response.m_message, GLAccountsNetwork.instance);
                    }
                    else if (type == Response.TYPE_ERROR)
                    {
                        LogWarning("NETWORK ACCOUNTS: Warning response received. " + response.m_message, GLAccountsNetwork.instance);
                    }
                }
            };
            GLChallengesNetwork.instance.ResponseReceived += delegate(Response response)
            {
                string type = response.m_type;
                if (type != null)
                {
                    if (type == Response.TYPE_SUCCESS)
                    {
                        LogInfo("NETWORK CHALLENGES: Successful response received. " + response.m_message, GLChallengesNetwork.instance);
                    }
                    else if (type == Response.TYPE_ERROR)
                    {
                        LogWarning("NETWORK CHALLENGES: Warning response received. " + response.m_message, GLChallengesNetwork.instance);
                    }
                }
            };
        }

        /// <summary>
        /// Returns at once outside debug builds, so neither the console nor the file gets the
        /// message there. In debug builds the console entry comes first, then the file line.
        /// </summary>
        private void LogInfo(string log, UnityEngine.Object context)
        {
            if (!Debug.isDebugBuild)
            {
                return;
            }
            GameManager.instance.LogInfo(log, context);
            Write(log);
        }

        /// <summary>
        /// Same gating and order as LogInfo, but the console entry is a warning; the file line
        /// looks the same as an info line.
        /// </summary>
        private void LogWarning(string log, UnityEngine.Object context)
        {
            if (!Debug.isDebugBuild)
            {
                return;
            }
            GameManager.instance.LogWarning(log, context);
            Write(log);
        }

        /// <summary>
        /// Follows the same pattern, with an error-level console entry.
        /// </summary>
        private void LogError(string log, UnityEngine.Object context)
        {
            if (!Debug.isDebugBuild)
            {
                return;
            }
            GameManager.instance.LogError(log, context);
            Write(log);
        }

        /// <summary>
        /// Opens, appends to and closes the file on every call, so no handle stays open between
        /// messages.
        /// </summary>
        private void Write(string log)
        {
            // The file name has no extension and sits directly under
            // Application.persistentDataPath.
            string path = Application.persistentDataPath + Path.DirectorySeparatorChar + "log";
            StreamWriter streamWriter = null;
            try
            {
                // Both parts come from local time in the current culture's short date and long
                // time formats, so the exact text depends on the device settings.
                string timestamp = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString();
                // The true argument appends to an existing file, or creates it if it is missing,
                // so the log grows across sessions.
                streamWriter = new StreamWriter(path, true, Encoding.UTF8);
                // Produces lines such as "<date> <time>@1234: STATE: Game is ready.", where 1234
                // is Time.frameCount when the line was written.
                streamWriter.WriteLine(string.Concat(new object[]
                {
                    timestamp,
                    '@',
                    Time.frameCount,
                    ": ",
                    log
                }));
            }
            catch (IOException ex)
            {
                // Only IOException is caught here. The warning about the failure goes to the
                // console only, not back to the file, so a failing write cannot call itself again.
                if (Debug.isDebugBuild)
                {
                    GameManager.instance.LogWarning("Error while trying to write the log; " + ex.Message + ".", this);
                }
            }
            finally
            {
                // The writer is null if its constructor threw, so it is closed only when it was
                // actually created.
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
            }
        }
    }
}
