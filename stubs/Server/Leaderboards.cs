// Stand-in for the game server: the leaderboards, computed from the players and their versus
// challenges ({top: Rank rows, at most the limit asked, myRank}); "periodical" means the
// challenges changed in the last seven days.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace QuizServer
{
    public partial class Server
    {
        private const int PERIOD_DAYS = 7;

        private JsonNode TopScoreAllTime(Call call)
        {
            return Top(call, c => true, r => r.m_score);
        }

        private JsonNode TopPlaylistAllTime(Call call)
        {
            string code = call.Str("code");
            return Top(call, c => c.m_json["playlist"] != null && Str(c.m_json["playlist"]["code"]) == code, r => r.m_score);
        }

        private JsonNode TopScorePeriodical(Call call)
        {
            return Top(call, InPeriod, r => r.m_score);
        }

        private JsonNode TopVictoriesPeriodical(Call call)
        {
            return Top(call, InPeriod, r => r.m_wins);
        }

        private JsonNode TopDefeatsPeriodical(Call call)
        {
            return Top(call, InPeriod, r => r.m_defeats);
        }

        private JsonNode TopAmountPeriodical(Call call)
        {
            return Top(call, InPeriod, r => r.m_games);
        }

        private static bool InPeriod(StoredChallenge challenge)
        {
            return challenge.m_modified >= DateTime.Now.AddDays(-PERIOD_DAYS);
        }

        /// <summary>
        /// Every player's row over the chosen challenges (score: the sum of his challenge scores;
        /// wins, defeats and games: the ended ones), ranked by the chosen number.
        /// </summary>
        private JsonNode Top(Call call, Func<StoredChallenge, bool> chosen, Func<Row, long> score)
        {
            List<Row> rows = m_state.m_accounts.Select(a => new Row { m_account = a }).ToList();
            foreach (StoredChallenge challenge in m_state.m_challenges.Where(chosen))
            {
                foreach (Row row in rows.Where(r => challenge.Involves(r.m_account.m_id)))
                {
                    row.m_score += Num(challenge.m_json["player" + challenge.NumberOf(row.m_account.m_id) + "Score"]);
                    if (Bool(challenge.m_json["ended"]))
                    {
                        row.m_games++;
                        if (challenge.m_winner == row.m_account.m_id)
                            row.m_wins++;
                        else if (challenge.m_winner != 0)
                            row.m_defeats++;
                    }
                }
            }
            rows = rows.OrderByDescending(score).ThenBy(r => r.m_account.m_login, StringComparer.OrdinalIgnoreCase).ToList();

            JsonArray top = new JsonArray();
            JsonObject myRank = null;
            for (int i = 0; i < rows.Count; i++)
            {
                JsonObject rank = new JsonObject
                {
                    ["login"] = rows[i].m_account.m_login,
                    ["avatar"] = AvatarSprite(rows[i].m_account),
                    ["score"] = score(rows[i]),
                    ["rank"] = i + 1,
                    ["wins"] = rows[i].m_wins,
                    ["defeats"] = rows[i].m_defeats,
                    ["games"] = rows[i].m_games
                };
                if (i < call.Long("limit"))
                    top.Add(rank);
                if (rows[i].m_account == call.m_account)
                    myRank = rank.DeepClone().AsObject();
            }
            return new JsonObject { ["top"] = top, ["myRank"] = myRank };
        }

        private class Row
        {
            public Account m_account;
            public long m_score;
            public long m_wins;
            public long m_defeats;
            public long m_games;
        }
    }
}
