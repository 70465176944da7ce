/*
 * Requests leaderboards for the current profile, capped at 50 rows. It re-sorts the top list by
 * score, descending, and replaces the player's own login before raising RanksReceived. It depends
 * on GLChallengesNetwork.instance and GLProfileManager.instance both being assigned.
 */
using System.Collections.Generic;
using System.Linq;

using Quiz.GameLogic.Accounts;

namespace Quiz.GameLogic.Challenges
{
    public class GLLeaderboard : SOLLETRO.GameBehaviour
    {
        public static GLLeaderboard instance;

        private const int MAX_ROWS = 50;

        public event MixedRanksCallback RanksReceived;

        internal void Awake()
        {
            instance = this;
        }

        public void GetLeaderboard(Leaderboard type)
        {
            // With no playlist code, the network cache key is just the leaderboard action.
            this.GetLeaderboard(type, null);
        }

        public void GetLeaderboard(Playlist playlist)
        {
            this.GetLeaderboard(Leaderboard.AT_PLAYLIST, playlist.m_code);
        }

        private void GetLeaderboard(Leaderboard type, string code)
        {
            GLChallengesNetwork.instance.GetLeaderboard(GLProfileManager.instance.Profile.m_id, type, code, MAX_ROWS, new MixedRanksCallback(this.OnRanksReceived));
        }

        private void OnRanksReceived(List<Rank> top, Rank myRank)
        {
            // The server's ordering is ignored. OrderByDescending is stable, so equal scores keep
            // their server order.
            top = top.OrderByDescending(r => r.m_score).ToList();

            // We show the true login
            if (myRank != null)
            {
                myRank.m_login = GLProfileManager.instance.Profile.m_login;
            }

            if (this.RanksReceived != null)
            {
                this.RanksReceived(top, myRank);
            }
        }
    }
}
