/*
 * Holds the game's current player, challenge, challenge list, round and playlists in one
 * scene-wide singleton, and raises a matching event whenever any of them is assigned. Views
 * subscribe to these events and redraw from the value passed in, so assigning a property is how
 * new data reaches the screen. Each setter stores the value first and then fires its event, so
 * handlers that read the property back see the new value. The current player falls back to a guest
 * when nothing has been set. On start it also registers two object pools with the PoolManager.
 */
namespace Quiz.GameView.States
{
    using SOLLETRO.Utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class GVStatesManager : SOLLETRO.GameBehaviour
    {
        public event PlayerHandler CurrentPlayerChanged;

        public event PlaylistsHandler CurrentPlaylistsChanged;

        public event ChallengeHandler CurrentChallengeChanged;

        public event ChallengesHandler CurrentChallengesListChanged;

        public event RoundHandler CurrentRoundChanged;

        public const string POOL_20 = "Pool20";
        public const string POOL_5 = "Pool5";

        public const int TYPE_CHALLENGE_OVERVIEW = 1;
        public const int TYPE_TRACK_LIST = 1;

        /// <summary>
        /// Assigned in Awake. Views subscribe to the events below from their own VAwake, so this
        /// must be set before they run or the subscription throws.
        /// </summary>
        public static GVStatesManager instance;
        private Player m_currentPlayer;
        private Challenge m_currentChallenge;
        private List<Challenge> m_currentChallengesList;
        private Round m_currentRound;
        private List<Playlist> m_currentPlaylists;

        private tk2dSpriteCollectionData m_theme;

        public Player CurrentPlayer
        {
            // Never returns null. When no player is stored, a fresh guest is stored and returned
            // without raising CurrentPlayerChanged. After setting the player to null, the next
            // read yields a new guest again.
            get
            {
                if (this.m_currentPlayer == null)
                {
                    this.m_currentPlayer = this.Guest;
                }
                return this.m_currentPlayer;
            }
            set
            {
                // The event fires on every assignment, even when the same object or null is
                // assigned again.
                this.m_currentPlayer = value;
                this.OnCurrentPlayerChanged(this.m_currentPlayer);
            }
        }

        public Challenge CurrentChallenge
        {
            get
            {
                return this.m_currentChallenge;
            }
            set
            {
                this.m_currentChallenge = value;
                this.OnCurrentChallengeChanged(this.m_currentChallenge);
            }
        }

        public List<Challenge> CurrentChallengesList
        {
            get
            {
                return this.m_currentChallengesList;
            }
            set
            {
                this.m_currentChallengesList = value;
                this.OnCurrentChallengesListChanged(this.m_currentChallengesList);
            }
        }

        public Round CurrentRound
        {
            get
            {
                return this.m_currentRound;
            }
            set
            {
                this.m_currentRound = value;
                this.OnCurrentRoundChanged(this.m_currentRound);
            }
        }

        public List<Playlist> CurrentPlaylists
        {
            get
            {
                return this.m_currentPlaylists;
            }
            set
            {
                this.m_currentPlaylists = value;
                this.OnCurrentPlaylistsChanged(this.m_currentPlaylists);
            }
        }

        /// <summary>
        /// Compares against PlayerId.GUEST, so the lazily created guest from CurrentPlayer counts
        /// as logged out.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                return !this.CurrentPlayer.m_id.Equals(PlayerId.GUEST);
            }
        }

        /// <summary>
        /// Returns the single playlist whose m_code matches. Single throws when there is no match,
        /// when there are several matches, or when the list is unset, and every one of those cases
        /// becomes null here.
        /// </summary>
        public Playlist GetPlaylistByCode(string code)
        {
            try
            {
                return this.m_currentPlaylists.Single<Playlist>((Playlist p) => p.m_code == code);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a new Player on each read, so two reads never give the same instance.
        /// </summary>
        private Player Guest
        {
            get
            {
                return new Player(PlayerId.GUEST, string.Empty, "Noob", string.Empty);
            }
        }

        /// <summary>
        /// Runs in Awake so other components can reach the instance during their own start-up.
        /// </summary>
        internal void Awake()
        {
            GVStatesManager.instance = this;
        }

        /// <summary>
        /// Registers the pools under the POOL_20 and POOL_5 keys with their resource paths, so
        /// other code can request objects by those keys.
        /// </summary>
        internal override void VStart()
        {
            base.VStart();
            PoolManager.instance.RegisterPool(POOL_20, "Pools/UI/Pool20", 21);
            PoolManager.instance.RegisterPool(POOL_5, "Pools/UI/Pool5", 6);
        }

        /// <summary>
        /// All five On… helpers check for subscribers first, because raising an event with no
        /// handlers would throw.
        /// </summary>
        private void OnCurrentChallengeChanged(Challenge challenge)
        {
            if (this.CurrentChallengeChanged != null)
            {
                this.CurrentChallengeChanged(challenge);
            }
        }

        private void OnCurrentChallengesListChanged(List<Challenge> challenges)
        {
            if (this.CurrentChallengesListChanged != null)
            {
                this.CurrentChallengesListChanged(challenges);
            }
        }

        private void OnCurrentRoundChanged(Round round)
        {
            if (this.CurrentRoundChanged != null)
            {
                this.CurrentRoundChanged(round);
            }
        }

        private void OnCurrentPlayerChanged(Player player)
        {
            if (this.CurrentPlayerChanged != null)
            {
                this.CurrentPlayerChanged(player);
            }
        }

        private void OnCurrentPlaylistsChanged(List<Playlist> playlists)
        {
            if (this.CurrentPlaylistsChanged != null)
            {
                this.CurrentPlaylistsChanged(playlists);
            }
        }
    }
}
