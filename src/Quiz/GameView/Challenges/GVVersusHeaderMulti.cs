/*
 * Extends the versus header with the opponent's name, score and avatar, and drives the Animator of
 * the two-player challenge screen. It covers challenge start, round idle, enter, up/down, hide,
 * taunts and the end result. Opponent fields are filled only when the challenge is multiplayer.
 * Hiding takes two steps: VHide starts a closing timer and fires the hide trigger, and when the
 * timer ends VOnTimerEnded runs the base VHide. Taunts are allowed from VShow until End, and
 * pending taunt triggers are cleared on show, on hide and before each new taunt.
 */
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;
using Quiz.GameView.States;
using Quiz.GameView;

namespace Quiz.GameView.Challenges
{	
	/// <summary>
	/// Multi versus header.
	/// Contains the opponent's avatar/name/score
	/// </summary>
	public class GVVersusHeaderMulti : GVVersusHeaderAbstract
	{	
		private const string KEY_START = "Challenge start";
		private const string KEY_START_PLAYER = "Challenge player start";
		private const string KEY_ENTER = "Challenge enter";
		private const string KEY_END = "Challenge end";
		private const string KEY_UP = "Up";
		private const string KEY_HIDE = "Hide";
		private const string KEY_TAUNT = "Taunt";
		private const string KEY_TAUNT_1 = "Taunt 1";
		private const string KEY_TAUNT_2 = "Taunt 2";
		private const string KEY_VICTORY = "Victory 1";
		private const string KEY_LOSE = "Lose 1";
		private const string KEY_NORMAL = "Normal loop 1";

		private const string KEY_IDLE = "Idle 1";

		private const string BG_END_LOSE = "bg-purple-end";
		private const string BG_END_WIN = "bg-victory-end";
		private const string BG_END_DRAW = "bg-draw-end";
		private const string BG_REPEATABLE_DRAW = "bg-draw";
		private const string BG_REPEATABLE_WIN = "bg-victory";
		private const string BG_REPEATABLE_LOSE = "bg-purple";
		
		private const string BG_LABEL_DRAW = "challenge.draw.title";
		private const string BG_LABEL_WIN = "challenge.victory.title";
		private const string BG_LABEL_LOSE = "challenge.lose.title";
		
		/// <summary>
		/// Delay handed to VStartClosing in VHide before the base hide runs.
		/// </summary>
		private const float TIMER = 0.2333333f;
		
		/// <summary>
		/// The output text for the first player's score
		/// </summary>
		protected tk2dTextMesh m_opponentScore;
		
		/// <summary>
		/// The first player contianer
		/// </summary>
		protected GameObject m_opponentContainer;
		
		/// <summary>
		/// PLayer's name / pseudo
		/// </summary>
		protected tk2dTextMesh m_opponentName;
		
		/// <summary>
		/// Player's avatar
		/// </summary>
		protected tk2dSprite m_opponentAvatar;
		
		protected tk2dTiledSprite m_bgEnd;
		protected tk2dTextMeshLocalized m_bgLabel;
		protected tk2dTiledSprite m_bgRepeatable;
		
		private tk2dTextMesh m_vs;
		
		/// <summary>
		/// Set by VShow and cleared by End; ACT_Tulas taunts only while it is true.
		/// </summary>
		private bool m_canTaunt = false;
		
		protected override void VGetReferences ()
		{
			base.VGetReferences();

			m_opponentContainer = transform.Find("Layout/Players/Opponent").gameObject;
			
			m_opponentName = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Layout/Players/Opponent/Firstname/Text").gameObject);
			m_opponentAvatar = GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Layout/Players/Opponent/Avatar/Face").gameObject);
			
			m_opponentScore = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Layout/Players/Opponent/Score/Amount").gameObject);

			m_bgLabel = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Layout/Background/Label").gameObject);
			m_bgEnd = GameObjectUtils.GetComponent<tk2dTiledSprite>(transform.Find("Layout/Background/End").gameObject);
			m_bgRepeatable = GameObjectUtils.GetComponent<tk2dTiledSprite>(transform.Find("Layout/Background/Repeatable").gameObject);
			
			m_vs = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Layout/Middle/Fist/VS").gameObject);
		}
		
		protected override void VSetup(Challenge challenge)
		{
			// The base fills the player's fields. For a solo challenge, the opponent fields keep
			// whatever they showed before.
			base.VSetup(challenge);

			if(challenge.IsMultiPlayer())
			{
				m_opponentName.text = challenge.Opponent.m_login;
				m_opponentScore.text = challenge.GetChallengeScoreOf(challenge.m_opponentNumber).ToString();
				m_opponentAvatar.SetSprite(challenge.Opponent.Avatar.m_sprite);
			}
		}
		
		
		public override void VStartChallenge ()
		{
			base.VStartChallenge();
			
			m_animator.SetTrigger(KEY_START);
			m_animator.SetTrigger(KEY_START_PLAYER);
		}
		
		public override void VStartRound ()
		{
			m_animator.SetTrigger(KEY_IDLE);		
		}
		
		public override void VShow()
		{
			base.VShow();
			
			m_canTaunt = true;
			// An Animator trigger stays set until a transition consumes it. Clearing the taunt
			// triggers here stops one left from an earlier showing from firing as soon as the
			// header appears.
			m_animator.ResetTrigger(KEY_TAUNT_1);
			m_animator.ResetTrigger(KEY_TAUNT_2);
		}
		
		public override void VHide ()
		{
			// The base hide waits for the closing timer, so the hide animation is triggered first.
			VStartClosing(TIMER);
			m_animator.SetTrigger(KEY_HIDE);
			m_animator.ResetTrigger(KEY_TAUNT_1);
			m_animator.ResetTrigger(KEY_TAUNT_2);
		}
		
		public void EnterChallenge()
		{
			m_animator.SetTrigger(KEY_ENTER);
		}
		
		/// <summary>
		/// A bool, unlike the triggers, keeps its value in the animator until Down resets it.
		/// </summary>
		public void Up()
		{
			
			m_animator.SetBool(KEY_UP, true);
		}
		
		public void Down()
		{
			m_animator.SetBool(KEY_UP, false);
		}
		
		public void End(bool draw, bool won)
		{
			// The playlist title is hidden and taunting stops once the result is shown.
			PlaylistSelection = false;
			m_canTaunt = false;
			m_animator.SetTrigger(KEY_END);
			// A draw is checked before a win, so End(true, true) shows the draw background and
			// label.
			if(draw)
			{
				m_bgEnd.SetSprite(BG_END_DRAW);
				m_bgRepeatable.SetSprite(BG_REPEATABLE_DRAW);
				m_bgLabel.LocalizedKey = BG_LABEL_DRAW;
				bool hasNormal = GVStatesManager.instance.CurrentPlayer.HasSingleAchievement(AchievementType.ANIMATION_LOSE);
				m_animator.SetTrigger(hasNormal ? KEY_NORMAL : KEY_NORMAL);
			}
			else if(won)
			{
				// The victory animation plays only if the current player has the win-animation
				// achievement; otherwise the normal loop plays.
				m_bgEnd.SetSprite(BG_END_WIN);
				m_bgRepeatable.SetSprite(BG_REPEATABLE_WIN);
				m_bgLabel.LocalizedKey = BG_LABEL_WIN;
				bool hasVictory = GVStatesManager.instance.CurrentPlayer.HasSingleAchievement(AchievementType.ANIMATION_WIN);
				m_animator.SetTrigger(hasVictory ? KEY_VICTORY : KEY_NORMAL);
			}
			else
			{
				m_bgEnd.SetSprite(BG_END_LOSE);
				m_bgRepeatable.SetSprite(BG_REPEATABLE_LOSE);
				m_bgLabel.LocalizedKey = BG_LABEL_LOSE;
				// Likewise, the lose animation needs the lose-animation achievement, and the
				// normal loop plays without it.
				bool hasLose = GVStatesManager.instance.CurrentPlayer.HasSingleAchievement(AchievementType.ANIMATION_LOSE);
				m_animator.SetTrigger(hasLose ? KEY_LOSE : KEY_NORMAL);
			}
		}
		
		protected override void VOnTimerEnded ()
		{
			base.VOnTimerEnded ();

			// Calls the base VHide directly, skipping this class's override, which would start
			// another closing timer and fire the hide trigger again.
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
			
			// Theme colors are looked up by name for the current theme; both scores share the
			// "score" color.
			m_opponentName.color = Theme.GetColorOf("nickname", theme);
			m_vs.color = Theme.GetColorOf("vs", theme);
			m_playerScore.color = Theme.GetColorOf("score", theme);
			m_opponentScore.color = Theme.GetColorOf("score", theme);
		}
		
		private void ACT_Tulas()
		{
			// A taunt needs both m_canTaunt and the taunt achievement; otherwise the click is
			// ignored.
			bool canRandomize = GVStatesManager.instance.CurrentPlayer.HasSingleAchievement(AchievementType.ANIMATION_TAUNT);
			if(m_canTaunt)
			{
				if(canRandomize)
				{
					m_animator.ResetTrigger(KEY_TAUNT_1);
					m_animator.ResetTrigger(KEY_TAUNT_2);
					// Random.Range with integer bounds excludes the maximum, so this fires "Taunt
					// 1" or "Taunt 2", matching the two triggers reset just above.
					m_animator.SetTrigger(KEY_TAUNT + " " + Random.Range(1, 3));
				}
			}
		}
	}
}
