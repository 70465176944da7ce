using SOLLETRO;
using SOLLETRO.Localization;
using SOLLETRO.Tween;
using SOLLETRO.Utils;
using Quiz.GameView.Challenges;
using Quiz.GameView.States;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Event args for the LeaderboardChanged event.
/// </summary>
public class LeaderboardChangedEventArgs : System.EventArgs {

	/// <summary>
	/// Gets or sets the type of the leaderboard.
	/// </summary>
	/// <value>The type of the leaderboard.</value>
	public Leaderboard Type { get; set; }

    /// <summary>
    /// Gets or sets the playlist.
    /// </summary>
    /// <value>The playlist.</value>
    public Playlist Playlist { get; set; }
}

namespace Quiz.GameView.Views {

    /// <summary>
    /// Implementation of the GVView Leaderboard view.
    /// </summary>
	public class GVViewLeaderboard : GVView {

		#region Constants

		/// <summary>
		/// Key of the localized empty playlist label.
		/// </summary>
	    private const string KEY_EMPTY_PLAYLIST = "leaderboard.empty.playlist";

		/// <summary>
		/// Key of the localized empty label.
		/// </summary>
		private const string KEY_EMPTY = "leaderboard.empty";

		/// <summary>
		/// Tween name of the switch playlist tween.
		/// </summary>
		private const string KEY_SWITCHPLAYLIST = "Switch Playlist";

		/// <summary>
		/// Tween length of the switch playlist tween.
		/// </summary>
		private const float BTN_TWEEN_LENGTH = 0.25f;

		/// <summary>
		/// Small scaling size.
		/// </summary>
		private const float SCALE_SMALL = 0.75f;

		/// <summary>
		/// Normal scaling size.
		/// </summary>
		private const float SCALE_BIG = 1f;

		#endregion

		#region Vars

		/// <summary>
		/// The prefab of a rank item.
		/// </summary>
		public Transform m_rankItem;

		/// <summary>
		/// The ranks container.
		/// </summary>
		private Transform m_ranksContainer;

		/// <summary>
		/// The tiled background sprite of the list.
		/// </summary>
		private tk2dTiledSprite m_background;

		/// <summary>
		/// The items in the list.
		/// </summary>
		private List<GVRankListItem> m_items;

		/// <summary>
		/// The button 'top 50'.
		/// </summary>
		private Tweenable m_btnTop50;

		/// <summary>
		/// The button 'per playlist'.
		/// </summary>
		private Tweenable m_btnPlaylists;

		/// <summary>
		/// The scrollable area.
		/// </summary>
		private tk2dUIScrollableArea m_scrollableArea;

		/// <summary>
		/// A leaderboard entry: its type, playlist and avatar.
		/// </summary>
		private class GVLeaderboard {
			public Leaderboard m_type;
			public Playlist m_playlist;
			public string m_avatar;

			public GVLeaderboard() {
			}

			public GVLeaderboard(Leaderboard type, Playlist playlist, string avatar) {
				m_type = type;
                m_playlist = playlist;
				m_avatar = avatar;
			}
		}

        #region Ranks

        /// <summary>
        /// The ranks.
        /// </summary>
        private List<Rank> m_ranks;

		/// <summary>
		/// My rank.
		/// </summary>
		private Rank m_myRank;

		/// <summary>
		/// The label of my score area.
		/// </summary>
		private tk2dTextMesh m_myScore;

		/// <summary>
		/// The empty localized label.
		/// </summary>
		private tk2dTextMeshLocalized m_emptyLabel;

        // Fixed selectors

        /// <summary>
        /// The leaderboards for all times and all playlists.
        /// </summary>
        private List<GVLeaderboard> m_allTimeLeaderboards;

		/// <summary>
        /// The periodical leaderboards.
		/// </summary>
        private List<GVLeaderboard> m_periodicalLeaderboards;

		/// <summary>
        /// The current leaderboard list being shown.
		/// </summary>
        private List<GVLeaderboard> m_currentLeaderboardList;

		/// <summary>
		/// The index of the selected leaderboard.
		/// </summary>
		private int m_selectedLeaderboardIndex;

        /// <summary>
        /// The current avatar.
        /// </summary>
        private tk2dSprite m_currentAvatar;

        /// <summary>
        /// The first line item.
        /// </summary>
        private GVRankListItem m_firstLine;

        /// <summary>
        /// The first line avatar.
        /// </summary>
        private tk2dSprite m_firstAvatar;

        /// <summary>
        /// The current title.
        /// </summary>
        private tk2dTextMesh m_currentTitle;

		/// <summary>
		/// The localized label used for description.
		/// </summary>
		private tk2dTextMeshLocalized m_currentDescription;

		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// The ranks that will be shown within the list.
		/// </summary>
		/// <value>The ranks.</value>
		public List<Rank> Ranks {
			get {
				return m_ranks;
			}
			set {
				m_ranks = value;
				RefillList();
			}
		}

		/// <summary>
		/// Gets or sets my rank.
		/// </summary>
		/// <value>My rank.</value>
		public Rank MyRank {
			get {
				return m_myRank;
			}
			set {
				m_myRank = value;
				if (m_myRank != null) {
					m_myScore.transform.parent.gameObject.SetActive(true);
                    string points = m_myRank.m_score.ToString();
                    // The shown value depends on the selected leaderboard, so the list and index
                    // must already be set; assigning this before the first ShowPeriodical leaves
                    // the list null and throws. Periodical amount, defeats and victories show game
                    // counts, and every other type keeps the score.
                    switch(m_currentLeaderboardList[m_selectedLeaderboardIndex].m_type) {
                        case Leaderboard.PE_AMOUNT:
                            points = m_myRank.m_totalGames.ToString();
                            break;
                        case Leaderboard.PE_DEFEATS:
                            points = m_myRank.m_lostGames.ToString();
                            break;
                        case Leaderboard.PE_VICTORIES:
                            points = m_myRank.m_wonGames.ToString();
                            break;
                    }
					// Reads as rank, a dot, the login, a space, then the formatted value, e.g.
					// rank 7 with login "bob" and 120 won games gives "7.bob " plus the formatted
					// 120.
					m_myScore.text = m_myRank.m_rank + "." + m_myRank.m_login + " "
                        + GVRankListItem.FormatScore(points);
				} else {
					m_myScore.transform.parent.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Show periodical list instead of all-time.
		/// </summary>
		private bool ShowPeriodical {
			set {
				Vector3 scaleSmall = new Vector3(SCALE_SMALL, SCALE_SMALL, SCALE_SMALL);
   				Vector3 scaleBig = new Vector3(SCALE_BIG, SCALE_BIG, SCALE_BIG);

				// The selected mode's button is scaled to 1 and the other shrinks to 0.75, so the
				// two buttons always tween in opposite directions.
				TweenPeriodicalButton(value == false ? scaleSmall : scaleBig);
				TweenAllTimeButton(value == false ? scaleBig : scaleSmall);

				m_currentLeaderboardList = value == false ? m_allTimeLeaderboards : m_periodicalLeaderboards;
				// The index resets before SetLeaderboard because the two lists differ in length,
				// and an index kept from the longer playlist list could run past the four
				// periodical entries.
				m_selectedLeaderboardIndex = 0;
				// Scrolls back to the top so the newly chosen board is not shown partly scrolled.
				m_scrollableArea.Value = 0f;
				SetLeaderboard(m_currentLeaderboardList[m_selectedLeaderboardIndex]);
			}
		}
		#endregion

		#region Event Declarations

        public event System.EventHandler<LeaderboardChangedEventArgs> LeaderboardChanged;

		#endregion

		#region MonoBehaviour Functions

		/// <summary>
		/// Behaviour awake.
		/// </summary>
		internal override void VAwake() {
			base.VAwake();
			// Subscribes before CreateFixedSelectors runs, so a playlists event raised during that
			// call would reach CreatePlaylistsSelectors while the all-time list is still null.
			GVStatesManager.instance.CurrentPlaylistsChanged += CreatePlaylistsSelectors;

            CreateFixedSelectors();
            m_items = new List<GVRankListItem>();
		}
		/// <summary>
		/// Retrieve references from scene.
		/// </summary>
		protected override void VGetReferences() {
			base.VGetReferences();

			m_background = GameObjectUtils.GetComponent<tk2dTiledSprite>(transform.Find("Layout/Scrollable/Content/Ranks/Background/Repeatable").gameObject);
			m_ranksContainer = transform.Find("Layout/Scrollable/Content/Ranks");
			m_myScore = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Layout/My score/Label").gameObject);
			m_btnTop50 = GameObjectUtils.GetComponent<Tweenable>(transform.Find("Layout/Scrollable/Content/Top 50").gameObject);
			m_btnPlaylists = GameObjectUtils.GetComponent<Tweenable>(transform.Find("Layout/Scrollable/Content/Per playlist").gameObject);
			m_scrollableArea = GameObjectUtils.GetComponent<tk2dUIScrollableArea>(transform.Find("Layout").gameObject);
			m_emptyLabel = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Layout/Scrollable/Content/Ranks/Empty").gameObject);
			m_currentAvatar = GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Layout/Scrollable/Content/Slider/Ranking Header/Avatar").gameObject);
			m_firstLine = GameObjectUtils.GetComponent<GVRankListItem>(transform.Find("Layout/Scrollable/Content/First line").gameObject);
            m_firstAvatar = GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Layout/Scrollable/Content/First line/Avatar").gameObject);
			m_currentTitle = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Layout/Scrollable/Content/Slider/Ranking Header/Title Banner/Text").gameObject);
			m_currentDescription = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Layout/Scrollable/Content/Description").gameObject);
		}

		/// <summary>
		/// On start behaviour.
		/// </summary>
		internal override void VStart() {
			base.VStart();
            m_firstLine.FirstLine = true;
		}

		/// <summary>
		/// Show this view instance.
		/// </summary>
		public override void VShow() {
			base.VShow();
            // Every show starts on the first periodical board, the weekly score, whatever was
            // selected before.
            ShowPeriodical = true;
		}

		#endregion
		
		#region Creation

		/// <summary>
		/// Sets the leaderboard.
		/// </summary>
		/// <param name="leaderboard">Leaderboard.</param>
		private void SetLeaderboard(GVLeaderboard leaderboard) {
			m_currentAvatar.SetSprite(leaderboard.m_avatar);
			m_firstAvatar.SetSprite(leaderboard.m_avatar);
			if (leaderboard.m_type == Leaderboard.AT_PLAYLIST)
            {
				// Only playlist boards take their title from data; every other type builds a key
				// such as "leaderboard.title.PE_SCORE" from the enum name, so renaming an enum
				// member breaks its localization key.
				m_currentTitle.text = leaderboard.m_playlist.m_name;
            }
			else
			{
				m_currentTitle.text = Localize.instance.ThatString("leaderboard.title." + leaderboard.m_type);
			}

			m_currentDescription.LocalizedKey = "leaderboard.description." + leaderboard.m_type;

            LeaderboardChangedEventArgs args = new LeaderboardChangedEventArgs();
			args.Type = leaderboard.m_type;
			args.Playlist = leaderboard.m_playlist;
			// Listeners pick the type and playlist from these args, presumably to fetch ranks; the
			// list itself only redraws when Ranks is assigned.
			OnLeaderboardChanged(args);
		}

		#region Scrollable list related

        /// <summary>
        /// Clears the list.
        /// </summary>
        private void ClearList() {
            // Walks backwards so RemoveAt never shifts an entry that is still to be visited.
            for (int i = m_items.Count - 1; i >= 0; i--) {
                GVRankListItem item = m_items[i];
                m_items.RemoveAt(i);
                item.VDestroyBehaviour();
            }
        }

        /// <summary>
        /// Refills the list.
        /// </summary>
        private void RefillList() {
            ClearList();

            int counter = 0;
            Leaderboard type = m_currentLeaderboardList[m_selectedLeaderboardIndex].m_type;
            // The first rank fills the fixed first-line item and the rest get new instances, so
            // item counter is rank number counter plus one. Assigning a null Ranks list throws
            // here.
            foreach (Rank rank in m_ranks) {
                if (counter == 0) {
                    m_firstLine.Rank = rank;
                    m_firstLine.Leaderboard = type;
                    ++counter;
                } else {
                    Transform instanceTransform = Instantiate(m_rankItem, Vector3.zero, Quaternion.identity) as Transform;
                    GameManager.instance.RegisterBehaviour(instanceTransform.gameObject, true, true, true);
                    GVRankListItem rankItem = instanceTransform.GetComponent<GVRankListItem>();
                    if (rankItem != null) {
                        rankItem.Rank = rank;
                        rankItem.Leaderboard = type;
                        m_items.Add(rankItem);
                        instanceTransform.gameObject.name = "rank " + (counter + 1);
                        instanceTransform.transform.parent = m_ranksContainer.transform;
                        // Second rank sits at -2.85, third at -3.80, and each further row 0.95
                        // lower, below the fixed first line.
                        instanceTransform.transform.localPosition = new Vector3(0, - 2.85f - (counter - 1) * GVRankListItem.LINE_HEIGHT, 0);
                        // Matches on login only, so the player's row is highlighted only when
                        // MyRank was assigned before Ranks.
                        rankItem.IsHighlighted = m_myRank != null && rank.m_login.Equals(m_myRank.m_login);
                        rankItem.RankNumber = counter + 1;
                        rankItem.IsEven = counter % 2 == 0;
                        ++counter;
                    } else {
                        // An instance lacking the item component is dropped and does not advance
                        // the counter, so rank numbers and positions stay contiguous.
                        Destroy(instanceTransform.gameObject);
                    }
                }
            }

			m_emptyLabel.gameObject.SetActive(counter == 0);
			m_firstLine.gameObject.SetActive(!(counter == 0));
			m_emptyLabel.LocalizedKey = type == Leaderboard.AT_PLAYLIST ? KEY_EMPTY_PLAYLIST : KEY_EMPTY;
            // Passes one more than the rows drawn, so an empty board still measures one row,
            // keeping the background at least screen-high.
            MeasureLength(counter + 1);
        }

        /// <summary>
        /// Recalculate the scrollable area length depending on the number of items.
        /// </summary>
        /// <param name="numberOfItems">Number of items.</param>
        private void MeasureLength(int numberOfItems) {
            // The own-score bar takes space only when MyRank is set, which changes how far the
            // list may scroll.
            float ylimit = m_myRank != null ? 3.35f : 4.1f;
            // Which camera attribute determines the size of the orthographic camera
            float size = GVCamera.instance.tkCamera.NativeResolution.y;
            // How many pixels some render in one meter
            float ppm = GVCamera.instance.tkCamera.CameraSettings.orthographicPixelsPerMeter;
            // Content length in world units grows 0.95 per row, matching the row spacing used in
            // RefillList.
            m_scrollableArea.ContentLength = -ylimit + numberOfItems * GVRankListItem.LINE_HEIGHT;
            // The background height is in pixels, 0.95 units per row times pixels per meter plus a
            // 50 pixel margin, clamped to at least the native screen height; e.g. 10 rows at 100
            // ppm give 1000 pixels.
            m_background.dimensions = new Vector2(751, Mathf.Clamp(50f + numberOfItems * GVRankListItem.LINE_HEIGHT*ppm, size, float.MaxValue));
        }
		#endregion

		#region Tweens

		/// <summary>
		/// Tweens the periodical button.
		/// </summary>
		private void TweenPeriodicalButton(Vector3 size) {
			m_btnTop50.Stop("weekly");
			m_btnTop50.Animate("weekly",
						 	   m_btnTop50.LocalScale,
						       m_btnTop50.transform.localScale, size,
							   BTN_TWEEN_LENGTH,
							   Tweenable.EaseOutExpo);
		}

		/// <summary>
		/// Tweens the alltime button.
		/// </summary>
		private void TweenAllTimeButton(Vector3 size) {
			m_btnPlaylists.Stop("top");
			m_btnPlaylists.Animate("top",
							 	   m_btnPlaylists.LocalScale,
							       m_btnPlaylists.transform.localScale, size,
								   BTN_TWEEN_LENGTH,
								   Tweenable.EaseOutExpo);
		}
		#endregion

		#region Selectors

		/// <summary>
		/// Creates the fixed selectors.
		/// </summary>
		private void CreateFixedSelectors() {
			// Order here sets the order ACT_Next and ACT_Previous step through; index 0 is the
			// board shown when the periodical mode opens.
			m_periodicalLeaderboards = new List<GVLeaderboard> {
                new GVLeaderboard { m_type = Leaderboard.PE_SCORE, m_avatar = Avatar.SPRITE_LB_TOP_WEEKLY },
				new GVLeaderboard { m_type = Leaderboard.PE_VICTORIES, m_avatar = Avatar.SPRITE_LB_TOP_VICTORIES },
				new GVLeaderboard { m_type = Leaderboard.PE_DEFEATS, m_avatar = Avatar.SPRITE_LB_TOP_DEFEATS },
				new GVLeaderboard { m_type = Leaderboard.PE_AMOUNT, m_avatar = Avatar.SPRITE_LB_TOP_AMOUNT }
			};
            // Index 0 must stay the overall all-time board, since CreatePlaylistsSelectors keeps
            // exactly the first entry and replaces the rest.
            m_allTimeLeaderboards = new List<GVLeaderboard> {
                new GVLeaderboard { m_type = Leaderboard.AT_SCORE, m_avatar = Avatar.SPRITE_LB_TOP_EVER },
			};
		}

		/// <summary>
		/// Creates the playlists selectors.
		/// </summary>
		private void CreatePlaylistsSelectors(List<Playlist> playlists) {
			// Keeps only the fixed all-time entry so repeated playlist events do not pile up
			// duplicate playlist boards.
			m_allTimeLeaderboards.RemoveRange(1, m_allTimeLeaderboards.Count - 1);

			List<Playlist> onlyCreated = new List<Playlist>();
			foreach (Playlist item in playlists) {
				// Deleted playlists get no board.
				if (!item.IsDeleted) {
					onlyCreated.Add(item);
				}
			}

            foreach (Playlist item in onlyCreated) {
                m_allTimeLeaderboards.Add(new GVLeaderboard { 
                    m_type = Leaderboard.AT_PLAYLIST, 
                    m_playlist = item, 
                    m_avatar = Avatar.GetAvatarSpriteFromThemeCode(item.m_theme)
                });
			}
			// A selected board past the shorter list falls back to its last board.
			if (m_currentLeaderboardList == m_allTimeLeaderboards && m_selectedLeaderboardIndex >= m_allTimeLeaderboards.Count) {
				m_selectedLeaderboardIndex = m_allTimeLeaderboards.Count - 1;
			}
		}
        #endregion

		#endregion

		/// <summary>
		/// Indicate when the leaderboard has changed.
		/// </summary>
		private void OnLeaderboardChanged(LeaderboardChangedEventArgs args) {
            if (LeaderboardChanged != null) {
                LeaderboardChanged(this, args);
            }
        }

		#region Actions

		/// <summary>
		/// Back action.
		/// </summary>
		private void ACT_Back() {
			GVViewsManager.instance.SwitchToMenu();
		}

		/// <summary>
		/// Show the top 50 list.
		/// </summary>
		private void ACT_Top50() {
			ShowPeriodical = true;
		}

		/// <summary>
		/// Show the list by playlist.
		/// </summary>
		private void ACT_ByPlaylist() {
			ShowPeriodical = false;
		}

		/// <summary>
		/// Selects next fixed leaderboard in the list.
		/// </summary>
		private void ACT_Next() {
			// Wraps from the last entry back to the first; ACT_Previous wraps the other way.
			if (m_selectedLeaderboardIndex + 1 > m_currentLeaderboardList.Count - 1) {
				m_selectedLeaderboardIndex = 0;
			} else {
				m_selectedLeaderboardIndex ++;
			}
			SetLeaderboard(m_currentLeaderboardList[m_selectedLeaderboardIndex]);
		}

		/// <summary>
		/// Selects the previous fixed leaderboard in the list.
		/// </summary>
		private void ACT_Previous() {
			if (m_selectedLeaderboardIndex - 1 < 0) {
				m_selectedLeaderboardIndex = m_currentLeaderboardList.Count - 1;
			} else {
				m_selectedLeaderboardIndex --;
			}
			SetLeaderboard(m_currentLeaderboardList[m_selectedLeaderboardIndex]);
		}
		#endregion

	}

}
