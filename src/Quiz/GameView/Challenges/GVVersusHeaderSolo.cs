using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;
using SOLLETRO.Localization;

namespace Quiz.GameView.Challenges
{
	/// <summary>
	/// Solo versus header.
	/// Contains the player avatar/name/score and the round
	/// </summary>
	public class GVVersusHeaderSolo : GVVersusHeaderAbstract
	{
		private const string KEY_VISIBLE = "Challenge start";

		private const string KEY_ROUND = "round.label";
		
		private const float TIMER = 0.2333333f;
	
		private tk2dTextMesh m_round;	
		
		/// <summary>
		/// "SOLO" label
		/// </summary>
		private tk2dTextMesh m_solo;
	
		/// <summary>
		/// Sets the current round label.
		/// </summary>
		/// <value>
		/// The round.
		/// </value>
		public Round CurrentRound
		{
			set{ m_round.text = Localize.instance.ThatString(KEY_ROUND) + " " + value.m_number; }
		}	
		
		protected override void VGetReferences ()
		{
			base.VGetReferences();
			
			m_round = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Layout/Players/Player/Score/Round").gameObject);
			m_solo = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Layout/Middle/banner/Solo").gameObject);
		}
		
		public override void VShow()
		{
			base.VShow();
			
			// Showing the header always resets the label to round 1 until CurrentRound is set.
			m_round.text = Localize.instance.ThatString(KEY_ROUND) + " " + 1;
		}
		
		public override void VHide ()
		{
			VStartClosing(TIMER);
			// The solo header uses a bool where the multi header uses triggers, so the same key
			// name here stays set between calls.
			m_animator.SetBool(KEY_VISIBLE, false);
		}
		
		public override void VStartChallenge()
		{
			base.VStartChallenge();
			m_animator.SetBool(KEY_VISIBLE, true);
		}
		
		protected override void VOnTimerEnded ()
		{
			base.VOnTimerEnded ();
			
			base.VHide();
		}
		
		/// <summary>
		/// Raises the theme changed event.
		/// </summary>
		/// <param name='theme'>
		/// Theme.
		/// </param>
		protected override void VOnThemeChanged(string theme)
		{
			base.VOnThemeChanged(theme);
			
			m_solo.color = Theme.GetColorOf("vs", theme);
			m_playerScore.color = Theme.GetColorOf("score", theme);
			m_round.color = Theme.GetColorOf("round", theme);
		}
	}
}
