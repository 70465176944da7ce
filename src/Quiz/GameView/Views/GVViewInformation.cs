/*
 * Information panel with links out of the app and a tutorial entry. Most actions hand a fixed web,
 * store or mail address to Application.OpenURL, while back and conditions switch views through
 * GVViewsManager. A handler on current-player changes shows the tutorial button only while logged
 * in, with a fallback object shown otherwise. Each show scrolls the content back to the start.
 */
using UnityEngine;

using System;

using SOLLETRO.Utils;

using Quiz.GameView.States;

namespace Quiz.GameView.Views
{
	// Game View Script
	// Description : Information panel
	public class GVViewInformation : GVView 
	{
		/// <summary>
		/// This is a public delegate field rather than an event, so any code can invoke it or
		/// replace every listener with a plain assignment.
		/// </summary>
		public EventHandler TutorialAction;

		private tk2dUIScrollableArea m_scrollable;
		private GameObject m_buttonTutorial;
		private GameObject m_tutorialFallback;

		internal override void VAwake ()
		{
			base.VAwake ();

			// Visibility follows GVStatesManager.IsLoggedIn at the moment of the change, not the
			// player passed in.
			GVStatesManager.instance.CurrentPlayerChanged += (Player profile) => {
				bool loggedIn = GVStatesManager.instance.IsLoggedIn;
				m_buttonTutorial.SetActive(loggedIn);
				m_tutorialFallback.SetActive(!loggedIn);
			};
		}

		protected override void VGetReferences ()
		{
			base.VGetReferences ();
			m_scrollable = GameObjectUtils.GetComponent<tk2dUIScrollableArea>(transform.Find("Layout").gameObject);
			m_buttonTutorial = transform.Find("Layout/Scrollable/Content/Tutorial").gameObject;
			m_tutorialFallback = transform.Find("Layout/Scrollable/Content/Tutorial fallback").gameObject;
		}

		public override void VShow ()
		{
			base.VShow ();

			m_scrollable.Value = 0.0f;
		}

		private void Open(string url)
		{
			Application.OpenURL( url );
		}
		#region Action methods
		private void ACT_Back()
		{
			GVViewsManager.instance.SwitchToView(View.MORE );
		}

		private void ACT_Tutorial()
		{
			if(this.TutorialAction != null)
				this.TutorialAction(this, EventArgs.Empty);
		}

		private void ACT_Conditions()
		{
			GVViewsManager.instance.SwitchToView(View.CONDITIONS );
		}

		private void ACT_Facebook()
		{
			Open("https://www.facebook.com/exampleradio");
		}

		private void ACT_Twitter()
		{
			Open("https://twitter.com/exampleradio");
		}

		private void ACT_SoundCloud()
		{
			Open("https://soundcloud.com/exampleradio");
		}

		private void ACT_GooglePlus()
		{
			Open("https://plus.google.com/+ExampleRadio");
		}
		
		private void ACT_Instagram()
		{
			Open("http://instagram.com/exampleradio");
		}

		private void ACT_YouTube()
		{
			Open("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID");
		}

		private void ACT_Galdelio()
		{
			// Store links use the market: scheme and go to Application.OpenURL directly rather
			// than through Open.
			Application.OpenURL("market://details?id=com.example.radio");
		}

		private void ACT_TELSAVELRadio()
		{
			Application.OpenURL("market://details?id=com.example.radioapp");
		}

		private void ACT_TELSAVELPlay()
		{
			Application.OpenURL("market://details?id=com.example.player");
		}

		private void ACT_TELSAVELInfo()
		{
			Application.OpenURL("market://details?id=com.example.news");
		}

		private void ACT_TELSAVELSport()
		{
			Application.OpenURL("market://details?id=com.example.sport");
		}

		private void ACT_Contact()
		{
			Open("mailto:contact@broadcaster.example");
		}

		private void ACT_CalraRia()
		{
			Open("http://www.studio.example/");
		}
		#endregion

		private string EscapeURL(string url)
		{
			return WWW.EscapeURL(url).Replace("+","%20");
		}
	}
}
