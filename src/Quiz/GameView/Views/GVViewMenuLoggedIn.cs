using SOLLETRO;
using SOLLETRO.Localization;
using SOLLETRO.Tween;
using SOLLETRO.Utils;
using Quiz.GameView.Challenges;
using Quiz.GameView.States;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quiz.GameView.Views {

    /// <summary>
    /// Implementation of the GVView logged-in menu view.
    /// </summary>
    public class GVViewMenuLoggedIn : GVView {

		/// <summary>
		/// The amount of items per chunk of the challenges list.
		/// </summary>
		private const int CHALLENGES_CHUNK_LENGTH = 15;

		#region Vars

		/// <summary>
		/// The more button prefab.
		/// </summary>
		public Transform m_btnMorePrefab;

		/// <summary>
		/// The button prefab.
		/// </summary>
		public Transform m_btnPrefab;

		/// <summary>
		/// The container for challenges items.
		/// </summary>
		private Transform m_challengesContainer;

		/// <summary>
		/// The scrollable area.
		/// </summary>
		private tk2dUIScrollableArea m_scrollableArea;

		/// <summary>
		/// The avatar sprite.
		/// </summary>
		private tk2dSprite m_avatar;

		/// <summary>
		/// The login label.
		/// </summary>
		private tk2dTextMesh m_login;

		/// <summary>
		/// The playlist badge.
		/// </summary>
		private tk2dTextMesh m_playlistsBadge;

		#region Challenge Items

		/// <summary>
		/// The challenge items.
		/// </summary>
		private List<GVChallengeOverview> m_items;

        /// <summary>
        /// The chunk offset.
        /// </summary>
		private int m_chunkOffset;

		/// <summary>
		/// The button to show more items.
		/// </summary>
		private Transform m_buttonMore;

		/// <summary>
		/// The tutorial shown when there are no challenges.
		/// </summary>
		private Transform m_tutorial;

		#endregion

		#endregion

		#region Properties
        #region Events

        /// <summary>
        /// An action for buttons in this view was performed.
        /// </summary>
        /// <value>The solo action.</value>
        public event ActionPerformedHandler SoloAction;

        /// <summary>
        /// An action for buttons in this view was performed.
        /// </summary>
        /// <value>The refresh challenges action.</value>
        public event ActionPerformedHandler RefreshChallengesAction;

        /// <summary>
        /// An action for buttons in this view was performed.
        /// </summary>
        /// <value>The challenge action.</value>
        public event ActionPerformedHandler ChallengeAction;

        /// <summary>
        /// An action for buttons in this view was performed.
        /// </summary>
        /// <value>The load more action.</value>
        public event ActionPerformedHandler LoadMoreAction;

        /// <summary>
        /// Occurs when enter challenge action.
        /// </summary>
        public event ChallengeHandler EnterChallengeAction;

        /// <summary>
        /// Occurs when poke action.
        /// </summary>
        public event ChallengeHandler PokeAction;

        #endregion
        
        /// <summary>
        /// Gets or sets the chunk offset.
        /// </summary>
        /// <value>The chunk offset.</value>
        private int ChunkOffset {
            get {
                return m_chunkOffset;
            }
            set {
                // FillList runs only when the offset really changes, so setting the same offset
                // again does not rebuild the list.
                bool hasChanged = !m_chunkOffset.Equals(value);
                m_chunkOffset = value;
                if (hasChanged) {
                    FillList(GVStatesManager.instance.CurrentChallengesList);
                }
            }
        }
		#endregion

		#region MonoBehaviour Functions

		/// <summary>
		/// Behaviour awake.
		/// </summary>
		internal override void VAwake() {
			base.VAwake();

			m_items = new List<GVChallengeOverview>();
			// Offsets start at 1, and the list shows offset times 15 items, so 1 is the first page
			// of 15.
			m_chunkOffset = 1;
			// Starting as a guest suppresses the avatar animation on the first player assignment.
			m_lastWasAGuest = true;

			GVStatesManager.instance.CurrentPlaylistsChanged += OnCurrentPlaylistsChanged;
            GVStatesManager.instance.CurrentPlayerChanged += OnCurrentPlayerChanged;
            GVStatesManager.instance.CurrentChallengesListChanged += OnChallengesListChanged;
		}

		/// <summary>
		/// On start behaviour.
		/// </summary>
		internal override void VStart() {
			base.VStart();
			m_tutorial.gameObject.SetActive(false);
		}

		/// <summary>
		/// Retrieve references from scene.
		/// </summary>
		protected override void VGetReferences() {
			base.VGetReferences();
			
			m_challengesContainer = transform.Find("Layout/Scrollable/Content/Challenges");

			m_avatar = GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Layout/Scrollable/Content/Top/Profile/Avatar/Face").gameObject);
			m_login = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Layout/Scrollable/Content/Top/Profile/Login").gameObject);
			m_playlistsBadge = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Layout/Scrollable/Content/Top/Button Playlists container/Playlists/Badge/Label").gameObject);
			
			m_scrollableArea = transform.Find("Layout/Scrollable").GetComponent<tk2dUIScrollableArea>();
			m_tutorial = transform.Find("Layout/Scrollable/Content/Challenges/Tutorial");
        }

        /// <summary>
        /// Show this view instance.
        /// </summary>
        public override void VShow()
        {
            base.VShow();
            // Returns to the first page on every show; when the offset is already 1 the list is
            // left as it is.
            ChunkOffset = 1;
            m_scrollableArea.Value = 0f;
        }
		#endregion

		#region Creation

			#region Scrollable list related

		/// <summary>
		/// Clears the list.
		/// </summary>
		private void ClearList() {
			for (int i = m_items.Count - 1; i >= 0; i--) {
				GVChallengeOverview challengeItem = m_items[i];
				m_items.RemoveAt(i);
				// Handlers are detached before the item goes back to the pool so a reused item
				// never raises events into this view twice.
				challengeItem.EnterChallengeAction -= OnChallengeEnteredAction;
                challengeItem.PokeAction -= OnPokeAction;
                PoolManager.instance.AddObjectInPool(GVStatesManager.POOL_20, challengeItem.gameObject);
			}
		}

        /// <summary>
        /// Fills the list.
        /// </summary>
        /// <param name="challenges">Challenges.</param>
        private void FillList(List<Challenge> challenges)
        {
			ClearList();

			int count = 0;
			while (count < challenges.Count) {
				Transform instanceTransform = PoolManager.instance.TakeOutFrom(GVStatesManager.POOL_20, GVStatesManager.TYPE_CHALLENGE_OVERVIEW).transform;
				GVChallengeOverview challengeItem = instanceTransform.GetComponent<GVChallengeOverview>();
				challengeItem.Challenge = challenges[count];
				challengeItem.EnterChallengeAction += OnChallengeEnteredAction;
                challengeItem.PokeAction += OnPokeAction;
				instanceTransform.parent = m_challengesContainer;
				instanceTransform.localPosition = new Vector3(0, -0.8f - count * GVChallengeOverview.LINE_HEIGHT, 0);
				m_items.Add(challengeItem);
				count ++;
				// Stops after offset times 15 items, e.g. 30 on the second page; pages are
				// cumulative, not windows.
				if (count >= m_chunkOffset * CHALLENGES_CHUNK_LENGTH) {
					break;
				}
			}

			// A more button exists only while items remain unshown; it is created once and then
			// only moved, so its click handler is attached a single time.
			if (count < challenges.Count) {
				if (m_buttonMore == null) {
					m_buttonMore = Instantiate(m_btnMorePrefab);
					m_buttonMore.transform.parent = m_challengesContainer;
					m_buttonMore.GetComponent<tk2dUIItem>().OnClick += ACT_LoadMoreChallenges;
				}
				// Sits 2 units under the last item's position, e.g. with 15 items at -0.8 -
				// 14*2.25 - 2 = -34.3.
				m_buttonMore.transform.localPosition = new Vector3(0, -0.8f - (count - 1) * GVChallengeOverview.LINE_HEIGHT - 2 , 0);
			} else if (m_buttonMore != null) {
				Destroy(m_buttonMore.gameObject);
				m_buttonMore = null;
			}
			// Depends on the full list, not the shown page, so the tutorial only appears with no
			// challenges at all.
			m_tutorial.gameObject.SetActive(challenges.Count <= 0);
            MeasureContentLength(count);
        }

		/// <summary>
		/// Measures the length of the scrollable area, depending on the number of items shown.
		/// </summary>
		/// <param name="numberOfItems">Number of items.</param>
		private void MeasureContentLength(int numberOfItems) {
			// Each item adds 2.25 units and the more button 1.25; the -4.8 offset lets short lists
			// fit without scrolling.
			m_scrollableArea.ContentLength = -4.8f + numberOfItems * GVChallengeOverview.LINE_HEIGHT + (m_buttonMore == null ? 0 : 1.25f);
		}
			#endregion
        #endregion

		#region Events Handling

		/// <summary>
		/// Called whenever there is a change in the playlists.
		/// </summary>
		/// <param name="playlists">Playlists.</param>
		private void OnCurrentPlaylistsChanged(List<Playlist> playlists) {
			int notDownloaded = 0;
			foreach (Playlist playlist in playlists) {
				// Counts unlocked playlists that are not downloaded or are obsolete; locked ones
				// never count.
				notDownloaded += !playlist.m_locked && (!playlist.m_downloaded || playlist.m_obsolete) ? 1 : 0;
			}
			// The badge is hidden at zero rather than showing "0".
			m_playlistsBadge.transform.parent.gameObject.SetActive(!(notDownloaded == 0));
			m_playlistsBadge.text = notDownloaded.ToString();
		} 

        /// <summary>
        /// Called whenever there is a change in the challenges list.
        /// </summary>
        /// <param name="challenges">Challenges.</param>
        private void OnChallengesListChanged(List<Challenge> challenges) {
            FillList(challenges);
        }

		/// <summary>
		/// Called when the current logged player is changed.
		/// </summary>
		private bool m_lastWasAGuest;
		private void OnCurrentPlayerChanged(Player player) {
			string lastAvatar = m_avatar.CurrentSprite.name;
			m_avatar.SetSprite(player.Avatar.m_sprite);
			m_login.text = player.m_login;
			// The same avatar again triggers no animation and does not update the guest flag.
			if (lastAvatar == player.Avatar.m_sprite) {
				return;
			}
			// An avatar change to or from a guest only records the guest state; the animation
			// plays only when a non-guest's avatar changes.
			if (m_lastWasAGuest || player.IsAGuest) {
				m_lastWasAGuest = player.IsAGuest;
				return;
			}
			m_animator.SetTrigger("Boum");
		}

        /// <summary>
        /// Called when invite button of the challenge has been pressed.
        /// </summary>
        /// <param name="challenge">Challenge.</param>
        private void OnPokeAction(Challenge challenge) {
            if (PokeAction != null) {
                PokeAction(challenge);
            }
        }

        /// <summary>
        /// Called when user requests to enter challenge search view.
        /// </summary>
        /// <param name="challenge">Challenge.</param>
        private void OnChallengeEnteredAction(Challenge challenge) {
            if (EnterChallengeAction != null) {
                EnterChallengeAction(challenge);
            }
        }

        /// <summary>
        /// If there are more items in the challenges list, call the Load more events for this view.
        /// </summary>
        public void OnLoadMoreAction() {
            if (LoadMoreAction != null) {
                LoadMoreAction();
            }
        }
		#endregion

        #region Actions
        #region Top

        /// <summary>
        /// Shows the Achievements view, when the achievements button is pressed.
        /// </summary>
        private void ACT_Achievements() {
			GVViewsManager.instance.SwitchToView(View.ACHIEVEMENTS);
		}

		/// <summary>
		/// Shows the playlist pack view, when the playlist button is pressed.
		/// </summary>
		private void ACT_MyPlaylists() {
			GVViewsManager.instance.SwitchToView(View.PLAYLIST_PACK);
		}

		/// <summary>
		/// Shows the more view, when the more button is pressed.
		/// </summary>
		private void ACT_More() {
			GVViewsManager.instance.SwitchToView(View.MORE);
		}

        /// <summary>
        /// Shows the Leaderboard view, when the leaderboard button is pressed.
        /// </summary>
        private void ACT_Leaderboard() {
            GVViewsManager.instance.SwitchToView(View.LEADERBOARD);
        }
            #endregion
        #region Challenges

        /// <summary>
        /// Raises the solo action, when the solo button is pressed.
        /// </summary>
        private void ACT_Solo() {
            if (SoloAction != null) {
                SoloAction();
            }
        }

        /// <summary>
        /// Raises the challenge action, when the challenge button is pressed.
        /// </summary>
        private void ACT_Challenge() {
            if (ChallengeAction != null) {
                ChallengeAction();
            }
        }

        /// <summary>
        /// Resets the challenges list and requests a refresh.
        /// </summary>
        private void ACT_RefreshChallenges() {
            ChunkOffset = 1;
            if (RefreshChallengesAction != null) {
                RefreshChallengesAction();
            }
        }

        /// <summary>
        /// Loads the more challenges from challenges list.
        /// </summary>
        private void ACT_LoadMoreChallenges() {
            OnLoadMoreAction();
            // Raises the load event before the offset grows, so the next chunk is drawn from the
            // challenges list as it stands once listeners return.
            ChunkOffset++;
		}
        #endregion
        #endregion
    }
}
