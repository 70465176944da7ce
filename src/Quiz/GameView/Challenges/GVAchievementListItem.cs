/*
 * Shows one achievement row from an Achievement model. Assigning the Achievement property runs
 * Setup, which fills the texts and the background sprite, chooses which of the locked, unlocked,
 * information and progress children are shown, and clips the progress bar. The child references
 * come from VGetReferences and must be set before the first assignment. ACT_Info hands the row's
 * achievement to ClickAction subscribers.
 */
using UnityEngine;
using SOLLETRO.Utils;
using SOLLETRO;
using System.Linq;

namespace Quiz.GameView.Challenges
{
	public class GVAchievementListItem: GameBehaviour
	{
		//=============================================================================
		// Constantes.
		//=============================================================================

		public const float LINE_HEIGHT = 1.4f;
		public const float TITLE_HEIGHT = 0.8f;

		//=============================================================================
		// Private - Vars.
		//=============================================================================

		// Public Actions
		public event AchievementHandler ClickAction;

		// Model
		private Achievement m_achievement;
		private Player m_profile;

		// View
		private tk2dTextMesh m_how;
		private tk2dTextMesh m_what;
		private tk2dTextMesh m_values;
		private tk2dSprite m_background;

		private GameObject m_locked;
		private GameObject m_unlocked;
		private GameObject m_info;
		private GameObject m_progress;
		private tk2dClippedSprite m_progressBar;

		//=============================================================================
		// Public - Methods.
		//=============================================================================

		public Achievement Achievement
		{
			get
			{
				return m_achievement;
			}
			set
			{
				m_achievement = value;
				// Every assignment redraws the row, while reading the property changes nothing.
				Setup();
			}
		}

		//=============================================================================
		// Private - Methods.
		//=============================================================================

		/// <summary>
		/// Gets the references.
		/// </summary>
		protected override void VGetReferences()
		{
			base.VGetReferences();

			m_how = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("How").gameObject);
			m_what = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("What").gameObject);
			m_values = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Locked/Values").gameObject);
			m_background = GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Background").gameObject);
			m_progressBar = GameObjectUtils.GetComponent<tk2dClippedSprite>(transform.Find("Progress bar/Bar").gameObject);

			m_locked = transform.Find("Locked").gameObject;
			m_unlocked = transform.Find("Unlocked").gameObject;
			m_info = transform.Find("Information").gameObject;
			m_progress = transform.Find("Progress bar").gameObject;
		}

		/// <summary>
		/// Setup This instance.
		/// </summary>
		private void Setup()
		{
			// The GameObject is renamed to the achievement code.
			name = m_achievement.m_code;

			m_what.text = m_achievement.m_what;
			m_how.text = m_achievement.m_how;

			m_background.SetSprite(m_achievement.m_unlocked ? "trophies-line-bg-done" : "trophies-line-bg-inprogress");
			m_locked.SetActive(!m_achievement.m_unlocked);
			// An unlocked achievement whose type is in the animation range shows the information
			// child instead of the unlocked one. A locked achievement shows the locked and
			// progress children instead.
			m_unlocked.SetActive(m_achievement.m_unlocked && !AchievementType.GetAnimationRange().Contains(m_achievement.m_type));
			m_info.SetActive(m_achievement.m_unlocked && AchievementType.GetAnimationRange().Contains(m_achievement.m_type));
			m_progress.SetActive(!m_achievement.m_unlocked);

			// Shows the first current amount over the target, so 3 and 10 give "3/10".
			// '/'.ToString() keeps the separator a string, because a char added to an int would be
			// summed as a number.
			m_values.text = m_achievement.m_currentAmounts[0] + '/'.ToString() + m_achievement.m_amount;

			// The full-width window is shifted left by the missing share. With m_progress at 0.25
			// the rect spans -0.75 to 0.25, so only the first quarter of the bar falls inside it.
			m_progressBar.ClipRect = new Rect(-(1f - m_achievement.m_progress), 0f, 1f, 1f);
		}

		private void ACT_Info()
		{
			// Nothing happens when there are no subscribers.
			if (ClickAction != null)
			{
				ClickAction(m_achievement);
			}
		}
	}
}
