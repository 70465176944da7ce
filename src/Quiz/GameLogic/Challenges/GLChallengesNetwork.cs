/*
 * Sends challenge, playlist and leaderboard requests to a single server endpoint and turns the
 * replies into Challenge, Achievement, Playlist and Rank objects before handing them to the
 * caller's callback. Each public method builds a string-keyed payload and creates a Request with a
 * success handler and a failure handler, tagged with a NetworkAction. Payloads are sent with the
 * inherited SendRequest, or queued with AddToBuffer when the caller asks for buffering only.
 * Callers reach the class through the static instance, which Awake assigns. The only per-object
 * state is the last save or finish-round request that was queued without being sent, so
 * CancelAntiCheatRequest can withdraw it.
 */
using System.Collections.Generic;
using System.Linq;
using SOLLETRO.Utils;

using Quiz.GameLogic.Accounts;

namespace Quiz.GameLogic.Challenges
{
    public class GLChallengesNetwork : GLAccountsNetwork
    {
        /// <summary>
        /// Assigned in Awake, so it stays null until this component has woken; if several
        /// components wake, the last one to do so wins.
        /// </summary>
        public static GLChallengesNetwork instance;

        // API
        private const string API_CHALLENGES     = "https://quiz-server.example/citf/dispatch";

        // REQUEST KEY WORDS
        private const string KEY_CHALLENGE                  = "challenge";
        private const string KEY_CHALLENGE_ID               = "challengeId";
        private const string KEY_CHALLENGE_ENDED            = "challengeEnded";
        private const string KEY_CHALLENGES                 = "challenges";
        private const string KEY_CHALLENGES_TO_DELETE       = "challengesToDel";
        private const string KEY_STATS                      = "stats";
        private const string KEY_ACHIEVEMENTS               = "achievements";
        private const string KEY_ROUND                      = "round";
        private const string KEY_PLAYER_ID                  = "playerId";
        private const string KEY_TAUNT_MSG                  = "tauntMsg";
        private const string KEY_PLAYLIST_CODE              = "code";
        private const string KEY_LEADERBOARD_LIMIT          = "limit";
        private const string KEY_TOP                        = "top";
        private const string KEY_MYRANK                     = "myRank";
        /// <summary>
        /// Cache lifetime passed to GetCachedRequest for every leaderboard request; playlists use
        /// their own lifetime of 5.
        /// </summary>
        private const float LEADERBOARD_CACHE_LIFETIME      = 10f;

        /**********************/
        /*  CHALLENGE MANAGER */
        /**********************/

        // Keep a reference on the last buffered request so it can be removed from the buffer
        private Request m_antiCheatRequest;

        internal void Awake()
        {
            instance = this;
        }

        // SAVE CHALLENGE
        public void SaveChallenge(Challenge challenge, bool bufferOnly, AchievementsHandler Callback)
        {
            // The Challenge object itself is placed in the payload, and the Request turns it into
            // the wire format.
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add(KEY_CHALLENGE, challenge);

            // Expects a dictionary reply with an achievements list and a challengeId; the (long)
            // cast unboxes, so the id must arrive boxed as a long, and a missing key throws before
            // the callback runs.
            ResponseHandler saveSuccess = delegate (Response response)
            {
                Dictionary<string, object> responseData = (response.m_data as Dictionary<string, object>);

                List<object> achievements = responseData[KEY_ACHIEVEMENTS] as List<object>;
                List<Achievement> newAchievements = new List<Achievement>();

                long id = (long)responseData[KEY_CHALLENGE_ID];

                foreach(object a in achievements)
                {
                    Achievement ach = new Achievement();
                    ach = JSONCoder.Deserialize(a as Dictionary<string, object>, ach) as Achievement;
                    newAchievements.Add(ach);
                }

                // The callback runs before the server id is stored and before OnSaved, so inside
                // the callback the challenge still has its old m_id.
                if (Callback != null)
                {
                    Callback(newAchievements);
                }

                challenge.m_id = id;
                challenge.OnSaved();
            };

            ResponseHandler saveFailure = delegate (Response response)
            {
                // On failure the challenge's m_version is set to -1 and the callback is never
                // invoked.
                challenge.m_version = -1;
            };

            Request r = Request.GetRequest(typeof(Dictionary<string, object>), NetworkAction.SAVE_CHALLENGE, API_CHALLENGES, data, saveSuccess, saveFailure);
            // Unlike FinishRound, a save is not silent.
            r.m_silent = false;

            // Marked buffered in both branches, including when the request is sent right away.
            r.m_buffered = true;

            // Buffer-only requests are queued without being sent and are remembered so
            // CancelAntiCheatRequest can take them back out; otherwise the request goes out now.
            if (bufferOnly)
            {
                AddToBuffer(r);
                this.m_antiCheatRequest = r;
            }
            else
            {
                SendRequest(r);
            }
        }

        // FINISH ROUND
        public void FinishRound(Round round, Challenge challenge, bool challengeEnded, bool bufferOnly, long playerId, string message, RefreshDataCallback Callback)
        {
            // The challenge argument is not sent; it is only touched by the failure handler. A
            // null taunt message is sent as an empty string.
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add(KEY_ROUND, round);
            data.Add(KEY_CHALLENGE_ENDED, challengeEnded);
            data.Add(KEY_PLAYER_ID, playerId);
            data.Add(KEY_TAUNT_MSG, message != null ? message : string.Empty);

            // The reply holds achievements and stats but no challenges, so the first two callback
            // arguments (challenges and deleted ids in RefreshData's call) are passed as null.
            ResponseHandler finishRoundSuccess = delegate (Response response)
            {
                Dictionary<string, object> responseData = (response.m_data as Dictionary<string, object>);

                List<object> achievements = responseData[KEY_ACHIEVEMENTS] as List<object>;
                List<Achievement> newAchievements = new List<Achievement>();

                Dictionary<string, object> stats = responseData[KEY_STATS] as Dictionary<string, object>;

                foreach (object a in achievements)
                {
                    Achievement ach = new Achievement();
                    ach = JSONCoder.Deserialize(a as Dictionary<string, object>, ach) as Achievement;
                    newAchievements.Add(ach);
                }

                if (Callback != null)
                {
                    Callback(null, null, newAchievements, stats);
                }
            };

            ResponseHandler finishRoundFailure = delegate (Response response)
            {
                // Same failure rule as SaveChallenge: the owning challenge's m_version drops to
                // -1.
                challenge.m_version = -1;
            };

            Request r = Request.GetRequest(typeof(Dictionary<string, object>), NetworkAction.FINISH_ROUND, API_CHALLENGES, data, finishRoundSuccess, finishRoundFailure);
            r.m_silent = true;
            r.m_buffered = true;

            if (bufferOnly)
            {
                AddToBuffer(r);
                this.m_antiCheatRequest = r;
            }
            else
            {
                SendRequest(r);
            }
        }

        // TAUNT
        public void Taunt(string message, long challengeId, long playerId, SOLLETRO.Network.SimpleCallback Callback)
        {
            // A null message is sent as an empty string, so the server always receives the key.
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add(KEY_CHALLENGE_ID, challengeId);
            data.Add(KEY_PLAYER_ID, playerId);
            data.Add(KEY_TAUNT_MSG, message != null ? message : string.Empty);

            ResponseHandler tauntSuccess = delegate (Response response)
            {
                // The reply is a boxed bool, and the callback fires only when the server answers
                // true.
                if ((bool)response.m_data && Callback != null)
                {
                    Callback();
                }
            };

            ResponseHandler tauntFailure = delegate (Response response)
            {
            };

            // Marked buffered but always sent immediately; there is no buffer-only path for
            // taunts.
            Request r = Request.GetRequest(typeof(bool), NetworkAction.SEND_TAUNT, API_CHALLENGES, data, tauntSuccess, tauntFailure);
            r.m_buffered = true;

            SendRequest(r);
        }

        // CANCEL ANTI CHEAT REQUEST
        public void CancelAntiCheatRequest()
        {
            // Only the most recent buffer-only SaveChallenge or FinishRound is remembered, because
            // each one overwrites the field, so an earlier queued request stays in the buffer.
            // Clearing the field afterwards keeps a second cancel from targeting the same request.
            RemoveFromBuffer(m_antiCheatRequest);
            m_antiCheatRequest = null;
        }

        // REFRESH DATA
        public void RefreshData(long playerId, List<object> challengesInMemory, RefreshDataCallback callback)
        {
            // Sends the player id with the client's current challenge list, and the reply reports
            // which challenges to add or update and which to delete.
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add(KEY_PLAYER_ID, playerId);
            data.Add(KEY_CHALLENGES, challengesInMemory);

            // Send request to retrieve all player data
            ResponseHandler updateSuccess = delegate (Response response)
            {
                Dictionary<string, object> responseData = response.m_data as Dictionary<string, object>;

                // All four keys are read without checks, so the reply must contain challenges,
                // challengesToDel, achievements and stats.
                List<object> userChallenges = responseData[KEY_CHALLENGES] as List<object>;
                List<object> userChallengesDeleted = responseData[KEY_CHALLENGES_TO_DELETE] as List<object>;
                List<object> newAchievements = responseData[KEY_ACHIEVEMENTS] as List<object>;
                Dictionary<string, object> stats = responseData[KEY_STATS] as Dictionary<string, object>;

                List<Achievement> achievements = new List<Achievement>();
                List<Challenge> challenges = new List<Challenge>();

                // Deserialize challenges
                for (int i = 0; i < userChallenges.Count; ++i)
                {
                    Challenge c = new Challenge();
                    c = JSONCoder.Deserialize(userChallenges[i] as Dictionary<string, object>, c) as Challenge;
                    challenges.Add(c);
                }

                // Deserialize achievements
                foreach(object a in newAchievements)
                {
                    Achievement ach = new Achievement();
                    ach = JSONCoder.Deserialize(a as Dictionary<string, object>, ach) as Achievement;
                    achievements.Add(ach);
                }

                if (callback != null)
                {
                    // Cast<long> unboxes each deleted id, so every id must be boxed as a long; an
                    // id boxed as an int would throw InvalidCastException.
                    callback(challenges, userChallengesDeleted.Cast<long>().ToList(), achievements, stats);
                }
            };

            ResponseHandler updateFailure = delegate (Response response)
            {
            };

            Request r = Request.GetRequest(typeof(Dictionary<string, object>), NetworkAction.REFRESH_DATA, API_CHALLENGES, data, updateSuccess, updateFailure);
            r.m_jsonFilters = new int[] { 1 };

            SendRequest(r);
        }

        /// <summary>
        /// The reply is the challenge itself, deserialized straight from the top-level dictionary;
        /// on failure the callback is never called.
        /// </summary>
        public void EnterChallenge(long challengeId, long playerId, ChallengeHandler callback)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add(KEY_CHALLENGE_ID, challengeId);
            data.Add(KEY_PLAYER_ID, playerId);

            ResponseHandler success = delegate (Response response)
            {
                IDictionary<string, object> responseData = response.m_data as Dictionary<string, object>;

                Challenge c = new Challenge();
                c = JSONCoder.Deserialize(responseData, c) as Challenge;
                if (callback != null)
                {
                    callback(c);
                }
            };

            ResponseHandler failure = delegate (Response response)
            {
            };

            Request r = Request.GetRequest(typeof(Dictionary<string, object>), NetworkAction.ENTER_CHALLENGE, API_CHALLENGES, data, success, failure);

            SendRequest(r);
        }

        /// <summary>
        /// Fire-and-forget: both handlers are empty and the request is silent.
        /// </summary>
        public void Poke(long challengeId, long playerId)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add(KEY_CHALLENGE_ID, challengeId);
            data.Add(KEY_PLAYER_ID, playerId);

            ResponseHandler success = delegate (Response response)
            {
            };

            ResponseHandler failure = delegate (Response response)
            {
            };

            Request r = Request.GetRequest(typeof(bool), NetworkAction.POKE, API_CHALLENGES, data, success, failure);
            r.m_silent = true;

            SendRequest(r);
        }

        /// <summary>
        /// Unlike Taunt, the callback runs on any successful reply whatever the bool value.
        /// </summary>
        public void ConcedeChallenge(long challengeId, long playerId, SOLLETRO.Network.SimpleCallback callback)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add(KEY_CHALLENGE_ID, challengeId);
            data.Add(KEY_PLAYER_ID, playerId);

            ResponseHandler success = delegate (Response response)
            {
                if (callback != null)
                    callback();
            };

            ResponseHandler failure = delegate (Response response)
            {
            };

            Request r = Request.GetRequest(typeof(bool), NetworkAction.CONCEDE_CHALLENGE, API_CHALLENGES, data, success, failure);

            SendRequest(r);
        }

        // ------------
        // PLAYLISTS  -
        // ------------
        public void GetPlaylists(bool silent, PlaylistsHandler callback)
        {
            // Cached under the fixed key "getPlaylists" with a lifetime of 5 and no payload, so
            // every caller shares one cache entry.
            Request r = Request.GetCachedRequest(typeof(List<object>), NetworkAction.GET_PLAYLISTS, API_CHALLENGES, null, "getPlaylists", 5F, delegate (Response response)
            {
                List<object> playlists = response.m_data as List<object>;
                List<Playlist> clientPlaylists = new List<Playlist>();

                foreach (object p in playlists)
                {
                    Playlist pl = new Playlist();
                    pl = JSONCoder.Deserialize(p as Dictionary<string, object>, pl) as Playlist;
                    clientPlaylists.Add(pl);
                }

                if (callback != null)
                {
                    callback(clientPlaylists);
                }
            }, delegate (Response response)
            {
            });

            // One flag drives both settings: a silent fetch is also buffered, and a visible one is
            // not.
            r.m_silent = silent;
            r.m_buffered = silent;

            SendRequest(r);
        }

        public void GetPlaylistLocation(string code, URLCallback callback)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add(KEY_PLAYLIST_CODE, code);

            // The playlist code goes under the "code" key, and the string reply is passed
            // unchanged to the callback.
            Request r = Request.GetRequest(typeof(string), NetworkAction.GET_PLAYLIST, API_CHALLENGES, data, delegate (Response response)
            {
                string location = (string)response.m_data;
                if (callback != null)
                {
                    callback(location);
                }
            }, delegate (Response response)
            {
            });

            SendRequest(r);
        }

        /**********/
        /* RANKS  */
        /**********/
        public void GetLeaderboard(long playerId, Leaderboard type, string playlistCode, int maxResults, MixedRanksCallback callback)
        {
            // An enum value with no mapped action yields an empty string. In that case only a
            // warning is logged, no request is sent, and the callback never runs.
            string action = GetLeaderboardAction(type);

            if (action != string.Empty)
            {
                // The cache is keyed per action and playlist code; a null code concatenates as
                // empty, so a score leaderboard with no playlist is keyed by the action string
                // alone.
                string cacheKey = action + playlistCode;
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add(KEY_PLAYLIST_CODE, playlistCode);
                data.Add(KEY_PLAYER_ID, playerId);
                data.Add(KEY_LEADERBOARD_LIMIT, maxResults);

                Request r = Request.GetCachedRequest(typeof(Dictionary<string, object>), action, API_CHALLENGES, data, cacheKey, LEADERBOARD_CACHE_LIFETIME ,delegate (Response response)
                {
                    Dictionary<string, object> responseData = response.m_data as Dictionary<string, object>;

                    Rank myRank = null;
                    List<Rank> top = new List<Rank>();

                    // Both parts of the reply are optional: myRank stays null if it is missing or
                    // is not a dictionary.
                    if (responseData.ContainsKey(KEY_MYRANK))
                    {
                        Dictionary<string, object> rankData = responseData[KEY_MYRANK] as Dictionary<string, object>;
                        if (rankData != null)
                        {
                            myRank = new Rank();
                            myRank = JSONCoder.Deserialize(rankData, myRank) as Rank;
                        }
                    }

                    // If no top list is present, the callback still receives an empty list rather
                    // than null.
                    if (responseData.ContainsKey(KEY_TOP))
                    {
                        List<object> topData = responseData[KEY_TOP] as List<object>;

                        foreach (object o in topData)
                        {
                            Rank rank = new Rank();
                            rank = JSONCoder.Deserialize(o as Dictionary<string, object>, rank) as Rank;

                            top.Add(rank);
                        }    
                    }

                    if (callback != null)
                    {
                        callback(top, myRank);
                    }
                },
                delegate (Response response)
                {
                });
                SendRequest(r);
            }
            else
            {
                SOLLETRO.GameManager.instance.LogWarning("The given leaderboard was not available. See Leaderboard enum.", this);
            }
        }

        /// <summary>
        /// Maps the six Leaderboard values to their NetworkAction strings; any other value returns
        /// the empty string, which GetLeaderboard treats as unavailable.
        /// </summary>
        private string GetLeaderboardAction(Leaderboard type)
        {
            string result = string.Empty;

            switch(type)
            {
                case Leaderboard.AT_SCORE:
                    result = NetworkAction.LB_AT_SCORE; break;
                case Leaderboard.AT_PLAYLIST:
                    result = NetworkAction.LB_AT_PLAYLIST; break;
                case Leaderboard.PE_SCORE:
                    result = NetworkAction.LB_PE_SCORE; break;
                case Leaderboard.PE_VICTORIES:
                    result = NetworkAction.LB_PE_VICTORIES; break;
                case Leaderboard.PE_DEFEATS:
                    result = NetworkAction.LB_PE_DEFEATS; break;
                case Leaderboard.PE_AMOUNT:
                    result = NetworkAction.LB_PE_AMOUNT; break;
            }

            return result;
        }
    }
}
