/*
 * Shows the start-of-turn screen of a challenge, reading the current challenge from the states
 * manager on each show or refresh. Animator flags toggle the playlist-download and taunt sections,
 * and the opponent's taunt text and the concede button are filled in. Install and info requests
 * from the embedded playlist item, and the start, concede and leave buttons, are passed on to
 * listeners as events.
 */
using UnityEngine;

using Quiz.GameView.Challenges;
using Quiz.GameView.States;
using SOLLETRO.Utils;

namespace Quiz.GameView.Views
{
	public class GVViewChallengeTurnStart : GVView
	{
		#region Fields

		/// <summary>
		/// The first two are animator bool parameter names; the third is a localization key placed
		/// after the opponent's login.
		/// </summary>
		private const string KEY_PLAYLIST_NEEDED	= "Playlist needed";
		private const string KEY_HAS_TAUNT			= "Taunt";
		private const string KEY_TAUNT_BASE			= "challenge.turnStart.taunt";

		private GVPlaylistListItem		m_playlistItem;
		private tk2dTextMesh			m_taunt;
		private tk2dTextMesh			m_tauntLabel;
		private GameObject				m_tauntContainer;
		private GameObject				m_concedeButton;

		#endregion

		#region Events

		public event ActionPerformedHandler StartAction;
		public event ActionPerformedHandler ConcedeAction;
		public event ActionPerformedHandler LeaveAction;
		public event PlaylistActionHandler	InstallAction;
		public event PlaylistActionHandler	InfoAction;

		#endregion

		#region Properties

		/// <summary>
		/// Write-only: reports a downloaded playlist, so the animator can drop the download section
		/// once this challenge's own playlist has arrived.
		/// </summary>
		public Playlist DownloadedPlaylist
		{
			set
			{
				Challenge currentChallenge = GVStatesManager.instance.CurrentChallenge;
				
				if (currentChallenge != null)
				{
					// The animator flag is false only when the downloaded playlist is this
					// challenge's playlist and has finished downloading.
					m_animator.SetBool(KEY_PLAYLIST_NEEDED, !(value.m_code.Equals(currentChallenge.m_playlist.m_code) && value.m_downloaded));
					m_animator.SetBool(KEY_HAS_TAUNT, currentChallenge.HasATaunt());
				}
			}
		}
		
		#endregion

		#region Private methods

		#region Inherited

		/// <summary>
		/// Raises the awake event.
		/// </summary>
		internal override void VAwake()
		{
			base.VAwake();

			// Needs m_playlistItem already found by VGetReferences; its requests are relayed
			// through this view's events.
			m_playlistItem.InstallAction += OnInstallAction;
			m_playlistItem.InfoAction += OnInfoAction;
		}

		/// <summary>
		/// Gets the references.
		/// </summary>
		protected override void VGetReferences()
		{
			base.VGetReferences();

			m_playlistItem		= GameObjectUtils.GetComponent<GVPlaylistListItem>(transform.Find("Layout/Content/Download/Playlist").gameObject);
			m_tauntContainer = transform.Find("Layout/Content/Taunt").gameObject;
			m_taunt				= GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Layout/Content/Taunt/Text").gameObject);
			m_tauntLabel		= GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Layout/Content/Taunt/Title").gameObject);
			m_concedeButton		= transform.Find("Layout/Bottom/Button Concede container").gameObject;
		}

		public override void VShow()
		{
			base.VShow();
			// Refreshing on each show keeps the screen in step with whichever challenge is
			// current.
			Refresh();
		}

		#endregion

		/// <summary>
		/// Does nothing when there is no current challenge.
		/// </summary>
		public void Refresh()
		{
			Challenge currentChallenge = GVStatesManager.instance.CurrentChallenge;
			
			if (currentChallenge != null)
			{
				m_animator.SetBool(KEY_PLAYLIST_NEEDED, currentChallenge.m_playlistNeeded);
				m_animator.SetBool(KEY_HAS_TAUNT, currentChallenge.HasATaunt());
				m_tauntContainer.SetActive(currentChallenge.HasATaunt());
				m_tauntLabel.text = currentChallenge.Opponent.m_login + " " + SOLLETRO.Localization.Localize.instance.ThatString(KEY_TAUNT_BASE);
				m_taunt.text = currentChallenge.m_tauntMessage;
				// Concede is offered only before any round has advanced, that is, while the round
				// index is 0 or below.
				m_concedeButton.SetActive(currentChallenge.m_currentRoundIndex <= 0);

				// The playlist item is filled only when a download is needed; otherwise it keeps
				// the playlist it had before.
				if (currentChallenge.m_playlistNeeded)
				{
					m_playlistItem.Playlist = currentChallenge.m_playlist;
				}
			}
		}

		private void OnInstallAction(string code)
		{
			// Passes the playlist code on unchanged; nothing happens without a listener.
			if (InstallAction != null) InstallAction(code);
		}

		private void OnInfoAction(string code)
		{
			if (InfoAction != null) InfoAction(code);
		}

		private void ACT_Start()
		{
			if (StartAction != null) StartAction();
		}

		private void ACT_Concede()
		{
			if (ConcedeAction != null) ConcedeAction();
		}

		private void ACT_Leave()
		{
			if (LeaveAction != null) LeaveAction();
		}

		#endregion
	}
}
