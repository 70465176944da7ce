using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;
using System.Collections.Generic;
using Quiz.GameView.Themes;
using SOLLETRO.Tween;
using Quiz.GameView.States;
using Quiz.GameView.Components;
using Quiz.GameView;

namespace Quiz.GameView.Challenges
{	
	/// <summary>
	/// Base class representing:
	/// - The player's tile in the challenge screen
	/// - The timer	displayed on top of the screen
	/// </summary>
	public class GVVersusHeaderAbstract : GVComponent
	{
		private const string KEY_CORRECT_ANSWER = "Correct answer 1";
		private const string KEY_WRONG_ANSWER = "Wrong answer 1";	
		
		/// <summary>
		/// Animates the score
		/// </summary>
		protected Tweenable m_tweenable;
		
		private List<tk2dSprite> m_themeSprites;
		
		/// <summary>
		/// Challenge Timer
		/// </summary>
		protected GVTimer m_cTimer;
		
		/// <summary>
		/// PLayer's name / pseudo
		/// </summary>
		protected tk2dTextMesh m_playerName;
		
		/// <summary>
		/// Player's avatar
		/// </summary>
		protected tk2dSprite m_playerAvatar;
		
		/// <summary>
		/// Player's score
		/// </summary>
		protected tk2dTextMesh m_playerScore;
		
		protected Animator m_animator;
		
		private tk2dTextMesh m_playlistSelection;
		
		public bool PlaylistSelection{ set { m_playlistSelection.gameObject.SetActive(value); } }
		
		internal override void VAwake()
		{
			base.VAwake();
			
			// Only a non-null challenge refreshes the header; a null change leaves the previous
			// player's data on screen.
			GVStatesManager.instance.CurrentChallengeChanged += delegate(Challenge challenge) {
				
				if(challenge != null)
				{
					VSetup(challenge);
				}
				
			};
			
			GVThemeManager.instance.ThemeChanged += VOnThemeChanged;
		}
		
		protected override void VGetReferences()
		{
			m_tweenable = GameObjectUtils.GetComponent<Tweenable>(gameObject);
			
			m_cTimer = GameObjectUtils.GetComponent<GVTimer>(transform.Find("Layout/Timer").gameObject);
			
			m_playerName = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Layout/Players/Player/Firstname/Text").gameObject);
			
			m_playerAvatar = GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Layout/Players/Player/Avatar/Face").gameObject);
			
			m_playerScore = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Layout/Players/Player/Score/Amount").gameObject);
			
			m_animator = GameObjectUtils.GetComponent<Animator>(gameObject);

			m_playlistSelection = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Layout/Middle/Title").gameObject);
		}
		
		public virtual void VStartChallenge()
		{
			
		}
		
		public virtual void VStartRound()
		{
			
		}
		
		/// <summary>
		/// Set players info.
		/// </summary>
		/// <param name='challenge'>
		/// Challenge.
		/// </param>
		protected virtual void VSetup(Challenge challenge)
		{
			m_playerName.text = challenge.CurrentPlayer.m_login;
			// The score is looked up by the current player's number, the same lookup the multi
			// header uses with the opponent's number.
			m_playerScore.text = challenge.GetChallengeScoreOf(challenge.m_currentNumber).ToString();
			m_playerAvatar.SetSprite(challenge.CurrentPlayer.Avatar.m_sprite);
		}
		
		/// <summary>
		/// Refresh the sprite and data
		/// </summary>
		public void Refresh()
		{
			if(GVStatesManager.instance.CurrentChallenge != null)
			{
				VSetup(GVStatesManager.instance.CurrentChallenge);				
			}
		}
		
		/// <summary>
		/// Starts the timer.
		/// </summary>
		public void StartTimer()
		{
			m_cTimer.StartTimer();
		}
		
		/// <summary>
		/// Stops the timer.
		/// </summary>
		public void StopTimer()
		{
			m_cTimer.Stop();
		}
		
		/// <summary>
		/// Sets the timer level.
		/// </summary>
		/// <param name='level'>
		/// Level.
		/// </param>
		public void SetTimerLevel(float level)
		{
			m_cTimer.CurrentLevel = level;
		}
		
		/// <summary>
		/// Adds the score to player.
		/// </summary>
		/// <param name='amountToAdd'>
		/// Amount to add.
		/// </param>
		public void AddScoreToPlayer(int amountToAdd)
		{
			if(GVStatesManager.instance.CurrentChallenge.IsMultiPlayer())
			{
				// In multiplayer a zero amount plays the wrong-answer animation and any other
				// amount, including a negative one, the correct-answer one.
				m_animator.SetTrigger(amountToAdd.Equals(0) ? KEY_WRONG_ANSWER : KEY_CORRECT_ANSWER);
			}

			// The start value is parsed from the displayed text, so the text must hold a plain
			// integer; a tween still running will have written an intermediate value that becomes
			// the new start.
			int beforeValue = int.Parse(m_playerScore.text);
			int afterValue = beforeValue + amountToAdd;
			
			// Example: text "120" and amountToAdd 30 animate the display from 120 up to 150 over
			// 0.75 seconds.
			m_tweenable.Animate("Score", 
				delegate(float value) {
				
					m_playerScore.text = Mathf.RoundToInt(value).ToString();
				
				},beforeValue, afterValue, 0.75f, Tweenable.EaseOutExpo
			);
		}
		
		/// <summary>
		/// Raises the theme changed event.
		/// </summary>
		/// <param name='theme'>
		/// Theme.
		/// </param>
		protected virtual void VOnThemeChanged(string theme)
		{
			m_playerName.color = Theme.GetColorOf("nickname", theme);
		}
	}
}
