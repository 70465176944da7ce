/*
 * Switches between the views placed under it, with one active at a time. SwitchToView hides the
 * current view and starts a short countdown. VUpdate runs the countdown down, and OnTimerEnded
 * then activates and shows the next view, moves the old one back and deactivates it, and raises
 * ViewChanged. Background animator flags are set from the target key at the start of each switch.
 * Other code reaches the manager through the static instance set in Awake.
 */
using UnityEngine;

using System.Collections.Generic;

using SOLLETRO;
using SOLLETRO.Utils;

using Quiz.GameView.States;

namespace Quiz.GameView.Views
{
	// Game View script
	public class GVViewsManager : GameBehaviour 
	{
		/// <summary>
		/// Set in Awake, so it is null for any code that runs before this object wakes.
		/// </summary>
		public static GVViewsManager instance = null;

		// Every view are showing at this position on animation starting
		public Vector3 					m_showPosition = Vector3.zero;

		// Default view is showing when the app is switching on this view
		public string					m_defaultView = null;

		// Check if the state manager is showing anything
		public bool						m_switching;
		public bool						Switching { get { return m_switching; } } 

		// List of all different states
		private IDictionary<string,GVView> 	m_views;

		// Current state and next state (not visible during animation)
		private GVView		m_activeView	= null;
		private GVView		m_nextView		= null;
		private GVView 		m_previousView 	= null;

		// Current name of the state
		public string					CurrentViewKey 
		{
			get 
			{
				// Empty until the first switch completes.
				return m_activeView != null ? m_activeView.m_key : string.Empty;
			}
		}

		// Animation duration
		private const float		END_ANIM_LENGTH = 0.21666665f;
		/// <summary>
		/// Counts down from END_ANIM_LENGTH, about 0.217 s, which is 13 frames at 60 frames per
		/// second.
		/// </summary>
		private float 			m_timer;

		// Backgroud animator trigger names
		private const string 	KEY_RAYS_MENU = "Menu rays visible";
		private const string 	KEY_RAYS_CHALLENGE = "Challenge rays visible";
		private const string 	KEY_RAYS_VICTORY = "Victory";
		private const string 	KEY_RAYS_REPLAY = "Replay";

		// Themed background
		private const string KEY_THEMED_BACKGROUND = "Theme BG Visible";

		// Background animator
		private Animator 		m_backgroundAnimator;

		// Event when a new view is showing
		public event ViewChangedHandler ViewChanged;

		internal void Awake()
		{
			instance = this;
		}

		#region GameBehaviour implementations
		internal override void VAwake ()
		{
			base.VAwake ();

			m_switching = false;

			// Fetch all views
			GetViews();
		}

		protected override void VGetReferences ()
		{
			base.VGetReferences ();

			m_backgroundAnimator = GameObjectUtils.GetComponent<Animator>(base.transform.Find("Background").gameObject);
		}

		internal override void VStart ()
		{
			base.VStart ();
			
			SwitchToView(m_defaultView);
		}

		internal override void VUpdate ()
		{
			base.VUpdate ();

			if(m_nextView != null)
			{
				// The timer counts only while a next view is pending and stays idle between
				// switches.
				m_timer -= Time.deltaTime;

				if(m_timer <= 0.0f)
					this.OnTimerEnded();
			}
		}
		#endregion

		public GVView GetView(string key)
		{
			if(m_views.ContainsKey(key))
				return m_views[key];
			
			return null;
		}

		public void SwitchToView(string key)
		{
			// A null or unknown key is ignored silently, as is the key of the view already active.
			// A key that is only pending is not ignored, so asking for it again restarts its
			// countdown.
			if(key != null && m_views.ContainsKey(key))
			{
				GVView view = m_views[key];

				// Avoid switching to an already active state
				if(m_activeView != null && m_activeView.m_key.Equals(key))
					return;


				// Prepare for the next state
				if(m_activeView != null)
					m_activeView.VHide(true); //Hide from beginning

				// Asking for another view during a pending switch replaces the target and restarts
				// the countdown, so the first target is never shown.
				m_nextView = view;
				m_nextView.transform.position 	= m_showPosition;

				m_timer = END_ANIM_LENGTH;
				this.OnViewShowStarted(key);
			}
		}

		public void SwitchToMenu()
		{
			this.SwitchToView(GVStatesManager.instance.IsLoggedIn ? View.MENU_LOGGED_IN : View.MENU_LOGGED_OUT);
		}

		/// <summary>
		/// m_previousView is null until the first switch away from a view completes. After going
		/// from A to B, Back returns to A and makes B the previous view, so a second Back goes to B
		/// again.
		/// </summary>
		public void Back()
		{
			this.SwitchToView(this.m_previousView.m_key);
		}

		public void Replay()
		{
			m_backgroundAnimator.SetTrigger(KEY_RAYS_REPLAY);
		}

		#region Utils methods
		private void GetViews()
		{
			m_views = new Dictionary<string, GVView>();
			foreach(GVView view in GetComponentsInChildren<GVView>())
			{
				try
				{
					// Dictionary.Add throws on a duplicate or null key, and the exception is
					// logged as a warning. That view is still initialized and deactivated below,
					// but it cannot be reached by key.
					m_views.Add(view.m_key, view);
				}
				catch(System.Exception e)
				{
					GameManager.instance.LogWarning("Exception occured when trying to add a new view ;"+e.Message, this);
				}

				view.VInitialize();
				view.VHide(false);
				view.gameObject.SetActive(false);
			}
		}

		private void ShowMenuRays()
		{
			m_backgroundAnimator.SetBool(KEY_RAYS_MENU, true);
			m_backgroundAnimator.SetBool(KEY_RAYS_CHALLENGE, false);
			m_backgroundAnimator.SetBool(KEY_RAYS_VICTORY, false);
		}

		private void ShowChallengeRays(bool victory)
		{
			m_backgroundAnimator.SetBool(KEY_RAYS_MENU, false);
			m_backgroundAnimator.SetBool(KEY_RAYS_CHALLENGE, true);
			m_backgroundAnimator.SetBool(KEY_RAYS_VICTORY, victory);
		}

		private void HideRays()
		{
			m_backgroundAnimator.SetBool(KEY_RAYS_MENU, false);
			m_backgroundAnimator.SetBool(KEY_RAYS_CHALLENGE, false);
			m_backgroundAnimator.SetBool(KEY_RAYS_VICTORY, false);
		}

		private void ShowThemedBG()
		{
			m_backgroundAnimator.SetBool(KEY_THEMED_BACKGROUND, true);
		}

		private void HideThemedBG()
		{
			m_backgroundAnimator.SetBool(KEY_THEMED_BACKGROUND, false);
		}
		#endregion

		#region Event methods
		private void OnViewShowStarted(string view)
		{
			// Block other inputs
			m_switching = true;

			// Background color switch
			switch(view)
			{
			case View.CHALLENGE_PLAY:
			case View.CHALLENGE_TURN_END:
			case View.CHALLENGE_SOLO_END:
			case View.CHALLENGE_DRAW:
			case View.CHALLENGE_LOSE:
			case View.CHALLENGE_VICTORY:
			case View.CHALLENGE_TAUNT:
				this.ShowThemedBG();
				break;

			default:
				this.HideThemedBG();
				break;
			}

			// Shining sun handling
			switch(view)
			{	
			// Menu and account screens get menu rays, and turn start and Facebook account creation
			// hide all rays. Every key not named here, PLAYLIST_SELECTION among them, gets
			// challenge rays without the victory flag.
			case View.MENU_LOGGED_IN:
			case View.MENU_LOGGED_OUT:
			case View.ACCOUNT_EDIT:
			case View.ACCOUNT_NEW:
			case View.LEADERBOARD:
			case View.MORE:
			case View.INFORMATION:
			case View.CONDITIONS:
			case View.ACHIEVEMENTS:
			case View.PLAYLIST_PACK:
			case View.FRIEND_SELECTION:
				this.ShowMenuRays();
				break;
				
			case View.CHALLENGE_TURN_START:
			case View.ACCOUNT_NEW_FB:
				this.HideRays();
				break;

			case View.CHALLENGE_VICTORY:
				this.ShowChallengeRays(true);
				break;

			default:
				this.ShowChallengeRays(false);
				break;
			}
		}

		private void OnViewChanged(string view)
		{
			if(ViewChanged != null)
				ViewChanged(view);

			// Switching is cleared only after the listeners run, so handlers still see it as true.
			m_switching = false;
		}

		private void OnTimerEnded()
		{
			// Active the next state
			m_nextView.gameObject.SetActive(true);
			m_nextView.VShow();

			// Hide the old one
			if(m_activeView != null)
			{
				// The old view returns to its own stored position before it is deactivated,
				// undoing the show position set in SwitchToView.
				m_activeView.transform.position = m_activeView.m_position;
				m_activeView.gameObject.SetActive(false);
				m_previousView = m_activeView;
			}
			m_activeView = m_nextView;
			
			// No next state anymore
			m_nextView = null;

			// Change views completed
			this.OnViewChanged(m_activeView.m_key);
		}
		#endregion
	}
}
