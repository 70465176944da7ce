// Stand-in for the game server: the versus challenges (saved, played by turns, refreshed, entered,
// poked, taunted, conceded) and the stats their ends give the players.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace QuizServer
{
    public partial class Server
    {
        /// <summary>
        /// Stores a new challenge, giving it and each of its rounds an id.
        /// </summary>
        private JsonNode SaveChallenge(Call call)
        {
            JsonObject json = call.m_data["challenge"].DeepClone().AsObject();
            long player1 = Num(json["player1"] != null ? json["player1"]["id"] : null);
            long player2 = Num(json["player2"] != null ? json["player2"]["id"] : null);
            Account me = call.m_account;

            if (me.m_id != player1 && me.m_id != player2)
                throw new Fault(ErrorCodes.CHALLENGE_PLAYER_NOT_IN_CHALLENGE, "The player is not in this challenge.");
            if (player1 == 0 || player2 == 0)
                throw new Fault(ErrorCodes.CHALLENGE_NO_OPPONENT_PROVIDED, "No opponent.");
            if (player1 == player2)
                throw new Fault(ErrorCodes.CHALLENGE_CHALLENGE_YOURSELF, "A player can't challenge himself.");
            if (FindAccount(player1) == null || FindAccount(player2) == null)
                throw new Fault(ErrorCodes.ACCOUNT_PLAYER_NOT_FOUND, "No such opponent.");

            StoredChallenge challenge = new StoredChallenge();
            challenge.m_json = json;
            challenge.m_player1 = player1;
            challenge.m_player2 = player2;
            json["id"] = m_state.m_nextChallengeId++;
            foreach (JsonNode round in json["rounds"].AsArray())
                round["id"] = m_state.m_nextRoundId++;
            json["creationDatetime"] = Date(DateTime.Now);
            json["poked"] = false;
            Updated(challenge);
            Taunt(challenge, me, Str(json["message"]));
            m_state.m_challenges.Add(challenge);

            return new JsonObject
            {
                ["challengeId"] = Num(json["id"]),
                ["achievements"] = TakeNewAchievements(me)
            };
        }

        /// <summary>
        /// Takes the player's answers of the round, its turn and closed flag into the challenge
        /// holding that round id; the scores follow the answers; version + 1.
        /// </summary>
        private JsonNode FinishRound(Call call)
        {
            JsonObject round = call.m_data["round"].AsObject();
            long roundId = Num(round["id"]);
            StoredChallenge challenge = m_state.m_challenges.Find(c => c.m_json["rounds"].AsArray().Any(r => Num(r["id"]) == roundId));
            if (challenge == null)
                throw new Fault(ErrorCodes.CHALLENGE_NOT_FOUND, "No challenge holds round " + roundId + ".");
            Account me = call.m_account;
            int number = challenge.NumberOf(me.m_id);
            if (number < 0)
                throw new Fault(ErrorCodes.CHALLENGE_PLAYER_NOT_IN_CHALLENGE, "The player is not in this challenge.");
            if (Bool(challenge.m_json["ended"]))
                throw new Fault(ErrorCodes.CHALLENGE_FINISHED, "The challenge has ended.");

            JsonArray rounds = challenge.m_json["rounds"].AsArray();
            JsonNode stored = rounds.First(r => Num(r["id"]) == roundId);
            if (Num(stored["currentTurn"]) != number || Bool(stored["closed"]))
                throw new Fault(ErrorCodes.CHALLENGE_NOT_USER_TURN, "Not this player's turn.");

            string answerKey = "player" + number + "Answer";
            JsonArray storedQuestions = stored["questions"].AsArray();
            JsonArray questions = round["questions"].AsArray();
            for (int i = 0; i < storedQuestions.Count && i < questions.Count; i++)
                storedQuestions[i][answerKey] = questions[i][answerKey] != null ? questions[i][answerKey].DeepClone() : null;
            stored["currentTurn"] = Num(round["currentTurn"]);
            stored["closed"] = Bool(round["closed"]);

            int current = rounds.Count - 1;
            for (int i = rounds.Count - 1; i >= 0; i--)
            {
                if (!Bool(rounds[i]["closed"]))
                    current = i;
            }
            challenge.m_json["currentRound"] = current;
            challenge.m_json["poked"] = false;
            Taunt(challenge, me, call.Str("tauntMsg"));
            Updated(challenge);
            Bump(challenge);

            if (call.Bool("challengeEnded"))
            {
                long score1 = Num(challenge.m_json["player1Score"]);
                long score2 = Num(challenge.m_json["player2Score"]);
                End(challenge, score1 == score2 ? 0 : score1 > score2 ? challenge.m_player1 : challenge.m_player2);
            }

            return new JsonObject
            {
                ["achievements"] = TakeNewAchievements(me),
                ["stats"] = Stats(me)
            };
        }

        /// <summary>
        /// The player's challenges the client lacks or holds at another version, and every id
        /// it holds that is not one of the player's challenges here, -1 included.
        /// </summary>
        private JsonNode RefreshData(Call call)
        {
            Account me = call.m_account;
            Dictionary<long, long> held = new Dictionary<long, long>();
            JsonArray challenges = call.m_data["challenges"] as JsonArray;
            if (challenges != null)
            {
                foreach (JsonNode c in challenges)
                    held[Num(c["id"])] = Num(c["version"]);
            }

            JsonArray changed = new JsonArray();
            foreach (StoredChallenge challenge in m_state.m_challenges.Where(c => c.Involves(me.m_id)))
            {
                long version;
                if (!held.TryGetValue(challenge.Id, out version) || version != Num(challenge.m_json["version"]))
                    changed.Add(ForPlayer(challenge, me.m_id));
            }

            JsonArray deleted = new JsonArray();
            foreach (long id in held.Keys)
            {
                if (!m_state.m_challenges.Exists(c => c.Id == id && c.Involves(me.m_id)))
                    deleted.Add(id);
            }

            return new JsonObject
            {
                ["challenges"] = changed,
                ["challengesToDel"] = deleted,
                ["achievements"] = TakeNewAchievements(me),
                ["stats"] = Stats(me)
            };
        }

        private JsonNode EnterChallenge(Call call)
        {
            return ForPlayer(Challenge(call), call.m_account.m_id);
        }

        private JsonNode Poke(Call call)
        {
            StoredChallenge challenge = Challenge(call);
            challenge.m_json["poked"] = true;
            Bump(challenge);
            return true;
        }

        private JsonNode SendTaunt(Call call)
        {
            StoredChallenge challenge = Challenge(call);
            Taunt(challenge, call.m_account, call.Str("tauntMsg"));
            Bump(challenge);
            return true;
        }

        private JsonNode ConcedeChallenge(Call call)
        {
            StoredChallenge challenge = Challenge(call);
            if (Bool(challenge.m_json["ended"]))
                throw new Fault(ErrorCodes.CHALLENGE_FINISHED, "The challenge has ended.");
            Updated(challenge);
            Bump(challenge);
            End(challenge, challenge.m_player1 == call.m_account.m_id ? challenge.m_player2 : challenge.m_player1);
            return true;
        }

        /// <summary>
        /// The challenge named by challengeId, which must be the player's.
        /// </summary>
        private StoredChallenge Challenge(Call call)
        {
            long id = call.Long("challengeId");
            StoredChallenge challenge = m_state.m_challenges.Find(c => c.Id == id);
            if (challenge == null)
                throw new Fault(ErrorCodes.CHALLENGE_NOT_FOUND, "No challenge " + id + ".");
            if (!challenge.Involves(call.m_account.m_id))
                throw new Fault(ErrorCodes.CHALLENGE_PLAYER_NOT_IN_CHALLENGE, "The player is not in this challenge.");
            return challenge;
        }

        /// <summary>
        /// The challenge as one player sees it: both players' current profiles, and the taunt only
        /// when it was left for him.
        /// </summary>
        private JsonObject ForPlayer(StoredChallenge challenge, long playerId)
        {
            JsonObject json = challenge.m_json.DeepClone().AsObject();
            json["player1"] = Profile(FindAccount(challenge.m_player1), false);
            json["player2"] = Profile(FindAccount(challenge.m_player2), false);
            json["message"] = challenge.m_tauntFor == playerId ? challenge.m_taunt : string.Empty;
            return json;
        }

        private void Taunt(StoredChallenge challenge, Account from, string message)
        {
            challenge.m_tauntFor = challenge.m_player1 == from.m_id ? challenge.m_player2 : challenge.m_player1;
            challenge.m_taunt = message;
            if (message != string.Empty)
            {
                from.m_taunts++;
                CheckAchievements(from);
            }
        }

        private static void Bump(StoredChallenge challenge)
        {
            challenge.m_json["version"] = Num(challenge.m_json["version"]) + 1;
        }

        /// <summary>
        /// Scores from the answers (an unset one, int.MinValue, counts 0); modified now.
        /// </summary>
        private void Updated(StoredChallenge challenge)
        {
            for (int number = 1; number <= 2; number++)
            {
                long score = 0;
                foreach (JsonNode round in challenge.m_json["rounds"].AsArray())
                {
                    foreach (JsonNode question in round["questions"].AsArray())
                    {
                        JsonNode answer = question["player" + number + "Answer"];
                        long value = answer != null ? Num(answer["score"]) : int.MinValue;
                        if (value != int.MinValue)
                            score += value;
                    }
                }
                challenge.m_json["player" + number + "Score"] = score;
            }
            challenge.m_modified = DateTime.Now;
            challenge.m_json["modifiedDatetime"] = Date(challenge.m_modified);
        }

        /// <summary>
        /// Ends the challenge (winner 0: a draw) and counts it in both players' stats.
        /// </summary>
        private void End(StoredChallenge challenge, long winner)
        {
            challenge.m_json["ended"] = true;
            challenge.m_winner = winner;
            for (int number = 1; number <= 2; number++)
            {
                Account account = FindAccount(number == 1 ? challenge.m_player1 : challenge.m_player2);
                if (winner == 0)
                {
                    account.m_draw++;
                    account.m_winStreak = 0;
                    account.m_loseStreak = 0;
                }
                else if (winner == account.m_id)
                {
                    account.m_won++;
                    account.m_winStreak++;
                    account.m_loseStreak = 0;
                }
                else
                {
                    account.m_lost++;
                    account.m_loseStreak++;
                    account.m_winStreak = 0;
                }
                account.m_highscore = Math.Max(account.m_highscore, (int)Num(challenge.m_json["player" + number + "Score"]));
                CheckAchievements(account);
            }
        }
    }

    internal class StoredChallenge
    {
        /// The challenge as the client's Challenge reads it.
        public System.Text.Json.Nodes.JsonObject m_json;
        public long m_player1;
        public long m_player2;
        /// The player the last taunt was left for, and its text.
        public long m_tauntFor;
        public string m_taunt = string.Empty;
        /// The winner's id once ended, 0 for a draw.
        public long m_winner;
        public DateTime m_modified;

        public long Id
        {
            get { return (long)decimal.Parse(m_json["id"].ToJsonString(), System.Globalization.CultureInfo.InvariantCulture); }
        }

        public bool Involves(long playerId)
        {
            return m_player1 == playerId || m_player2 == playerId;
        }

        public int NumberOf(long playerId)
        {
            return m_player1 == playerId ? 1 : m_player2 == playerId ? 2 : -1;
        }
    }
}
