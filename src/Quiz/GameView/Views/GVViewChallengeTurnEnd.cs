/*
 * Shows the end-of-turn screen of a challenge. It lists the round's questions, each playable as a
 * track, and sets the button labels and click handlers by whether the challenge is multiplayer and
 * whether it has ended. Setting Round rebuilds the list from pooled items and wires their play and
 * stop events, so only one track plays at a time. Singleton events pick the layout, recolour items
 * and reset the playing track, and button clicks are passed on as events.
 */
using UnityEngine;
using Quiz.GameView.States;
using Quiz.GameView.Challenges;
using SOLLETRO.Utils;
using Quiz.GameView.Audio;
using Quiz.GameView.Themes;

namespace Quiz.GameView.Views
{
	public class GVViewChallengeTurnEnd : GVView
	{
		#region Fields

		/// <summary>
		/// Localization keys for the action button labels; which one is used depends on the mode
		/// and on whether the challenge has ended.
		/// </summary>
		private const string KEY_NEXT_ROUND	= "challenge.turnEnd.nextRound";
		private const string KEY_RELEASE	= "challenge.turnEnd.nextPlayer";
		private const string KEY_NEXT		= "challenge.turnEnd.next";

		private Transform	            m_tauntButton;
		private Transform	            m_homeButton;
		private Transform	            m_turnOverview;
		private tk2dTextMeshLocalized	m_actionText;
		private tk2dTextMeshLocalized	m_actionTextSolo;
		private tk2dUIItem				m_actionButton;
		private tk2dUIItem				m_actionButtonSolo;
		private System.Collections.Generic.List<GVTrackListItem> m_items;
		/// <summary>
		/// The list item currently marked as playing, or null when no track is playing.
		/// </summary>
		private GVTrackListItem		    m_currentItem;
		private tk2dUIScrollableArea	m_scrollableArea;
		/// <summary>
		/// Theme name used to colour list items; it stays Theme.STD until ThemeChanged reports
		/// another one.
		/// </summary>
		private string m_currentTheme;

		#endregion

		#region Events

		public event ActionPerformedHandler ReleaseAction;
		public event ActionPerformedHandler NextAction;
		public event ActionPerformedHandler NextRoundAction;
		public event ActionPerformedHandler BackAction;

		#endregion

		#region Properties

		/// <summary>
		/// Write-only: assigning a round rebuilds the track list from that round's questions.
		/// </summary>
		public Round Round
		{
			set
			{
				FillTrackslist(value);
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

			// These subscriptions drive the view: challenge changes choose the layout, theme
			// changes recolour the items, and a finished song clears the playing state.
			GVStatesManager.instance.CurrentChallengeChanged += OnCurrentChallengeChanged;
			GVThemeManager.instance.ThemeChanged += OnThemeChanged;
			GVAudio.instance.SongEnded += OnTrackStopped;
			m_currentTheme = Theme.STD;

			m_items = new System.Collections.Generic.List<GVTrackListItem>();
		}

		/// <summary>
		/// Gets the references.
		/// </summary>
		protected override void VGetReferences()
		{
			base.VGetReferences();

			m_homeButton = transform.Find("Layout/Scrollable/Content/Button Home container/Home");
			m_tauntButton = transform.Find("Layout/Scrollable/Content/Button Taunt container/Taunt");
			m_turnOverview = transform.Find("Layout/Scrollable/Content/Turn resume");
			m_actionText = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Layout/Scrollable/Content/Next/Label").gameObject);
			m_actionTextSolo = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Layout/Scrollable/Content/Next solo/Label").gameObject);
			m_actionButton = GameObjectUtils.GetComponent<tk2dUIItem>(m_actionText.transform.parent.gameObject);
			m_actionButtonSolo = GameObjectUtils.GetComponent<tk2dUIItem>(m_actionTextSolo.transform.parent.gameObject);

			m_scrollableArea = GameObjectUtils.GetComponent<tk2dUIScrollableArea>(transform.Find("Layout").gameObject);
		}

		public override void VHide(bool animate)
		{
			base.VHide(animate);
			// Stops any track still playing, so audio does not continue after the view is hidden.
			GVAudio.instance.Stop();
		}

		#endregion

		/// <summary>
		/// Multiplayer layout: home is hidden, taunt is offered only while the challenge is
		/// running, and the main action button is used. Both labels and both click targets are set,
		/// so either button carries the same action.
		/// </summary>
		private void SetupMulti(Challenge challenge)
		{
			m_homeButton.gameObject.SetActive(false);

			m_tauntButton.gameObject.SetActive(!challenge.m_ended);
			m_actionButton.gameObject.SetActive(true);
			m_actionButtonSolo.gameObject.SetActive(false);

			// Placing the overview lower with a content length of 2.15 gives the area room to
			// scroll. Value 1 scrolls to the end once the challenge has ended, and 0 scrolls to
			// the start otherwise.
			m_turnOverview.localPosition = new Vector3(0f, -3.5f, 0f);
			m_scrollableArea.ContentLength = 2.15f;

			if (challenge.m_ended)
			{
				m_actionText.LocalizedKey = KEY_NEXT;
				m_actionTextSolo.LocalizedKey = KEY_NEXT;
				// This method name is sent on click and reaches the matching ACT_ method below.
				m_actionButton.SendMessageOnClickMethodName = "ACT_Next";
				m_actionButtonSolo.SendMessageOnClickMethodName = "ACT_Next";
				m_scrollableArea.Value = 1f;
			}
			else
			{
				m_actionText.LocalizedKey = KEY_RELEASE;
				m_actionTextSolo.LocalizedKey = KEY_RELEASE;
				m_actionButton.SendMessageOnClickMethodName = "ACT_Release";
				m_actionButtonSolo.SendMessageOnClickMethodName = "ACT_Release";
				m_scrollableArea.Value = 0f;
			}
		}

		/// <summary>
		/// Solo layout: home is shown, there is no taunt, the solo button is used, and the list
		/// sits at the top with no extra scroll length.
		/// </summary>
		private void SetupSolo(Challenge challenge)
		{
			m_homeButton.gameObject.SetActive(true);

			m_tauntButton.gameObject.SetActive(false);
			m_actionButton.gameObject.SetActive(false);
			m_actionButtonSolo.gameObject.SetActive(true);

			m_turnOverview.localPosition = new Vector3(0f, 0f, 0f);
			m_scrollableArea.ContentLength = 0f;

			if (challenge.m_ended)
			{
				// An ended solo challenge hides both action buttons, so no next action is offered.
				m_actionText	.transform.parent.gameObject.SetActive(false);
				m_actionTextSolo.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				m_actionText.LocalizedKey = KEY_NEXT_ROUND;
				m_actionTextSolo.LocalizedKey = KEY_NEXT_ROUND;
				m_actionButton.SendMessageOnClickMethodName = "ACT_NextRound";
				m_actionButtonSolo.SendMessageOnClickMethodName = "ACT_NextRound";
			}
		}


		/// <summary>
		/// Handlers are removed before items return to pool 5. Otherwise a reused item would call
		/// this view twice per click once the next fill subscribes again.
		/// </summary>
		private void ClearList()
		{
			foreach (GVTrackListItem item in m_items)
			{
				item.PlayAction -= OnTrackPlayed;
				item.StopAction -= OnTrackStopped;
				PoolManager.instance.AddObjectInPool(GVStatesManager.POOL_5, item.gameObject);
			}

			m_items.Clear();
		}

		private void FillTrackslist(Round round)
		{
			// Existing items are returned first, so assigning rounds repeatedly does not stack
			// entries.
			ClearList();

			int i = 0;

			foreach (Question question in round.m_questions)
			{
				Transform listItemTransform = PoolManager.instance.TakeOutFrom(GVStatesManager.POOL_5, GVStatesManager.TYPE_TRACK_LIST).transform;
				listItemTransform.parent = m_turnOverview;
				// Rows go down from y = 0.75 by LINE_HEIGHT each: row 0 sits at 0.75 and row 2 at
				// 0.75 minus two line heights.
				listItemTransform.localPosition = new Vector3(0f, +0.75f - i * GVTrackListItem.LINE_HEIGHT, 0f);

				GVTrackListItem listItem = listItemTransform.GetComponent<GVTrackListItem>();
				listItem.gameObject.name = "Track " + i;
				if (listItem != null)
				{
					listItem.Question = question;
					listItem.PlayAction += OnTrackPlayed;
					listItem.StopAction += OnTrackStopped;
					m_items.Add(listItem);
				}

				i++;
			}

			// New items take the current theme colour at once instead of waiting for the next
			// theme change.
			SetThemeColor();
		}

		private void SetThemeColor()
		{
			foreach (GVTrackListItem listItem in m_items)
			{
				// Every item gets the same "options" colour of the current theme.
				listItem.Color = Theme.GetColorOf("options", m_currentTheme);
			}
		}

		#region Callback methods

		private void OnThemeChanged(string theme)
		{
			m_currentTheme = theme;
			SetThemeColor();
		}

		private void OnCurrentChallengeChanged(Challenge challenge)
		{
			// A null challenge leaves the layout as it was.
			if (challenge != null)
			{
				if (challenge.IsMultiPlayer())
				{
					SetupMulti(challenge);
				}
				else
				{
					SetupSolo(challenge);
				}
			}
		}

		/// <summary>
		/// Starts the question's song, unmarks the previously playing item and marks this one, so
		/// at most one item shows as playing.
		/// </summary>
		private void OnTrackPlayed(Question question, GVTrackListItem listItem)
		{
			GVAudio.instance.PlaySong(question);
			
			if (m_currentItem != null)
			{
				m_currentItem.IsPlaying = false;
			}

			listItem.IsPlaying = true;
			m_currentItem = listItem;
		}

		/// <summary>
		/// Shared by each item's stop event and the audio song-ended event; in both cases it stops
		/// audio and clears the current item.
		/// </summary>
		private void OnTrackStopped()
		{
			GVAudio.instance.Stop();

			if (m_currentItem != null)
			{
				m_currentItem.IsPlaying = false;
			}

			m_currentItem = null;
		}

		#endregion

		#region Actions

		private void ACT_Release(tk2dUIItem item)
		{
			// Each action raises its event only when something is subscribed; with no listener, a
			// click does nothing.
			if (ReleaseAction != null) ReleaseAction();
		}

		private void ACT_Taunt(tk2dUIItem item)
		{
			// Taunting switches to the taunt view directly instead of raising an event.
			GVViewsManager.instance.SwitchToView(View.CHALLENGE_TAUNT);
		}

		private void ACT_Next(tk2dUIItem item)
		{
			if (NextAction != null) NextAction();
		}

		private void ACT_NextRound(tk2dUIItem item)
		{
			if (NextRoundAction != null) NextRoundAction();
		}

		private void ACT_Back()
		{
			if (BackAction != null) BackAction();
		}

		#endregion

		#endregion
	}
}
