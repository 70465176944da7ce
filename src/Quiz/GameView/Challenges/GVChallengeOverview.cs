/*
 * Fills one challenge row from a Challenge and raises events when its buttons are used. Setting
 * the Challenge property writes the round state, both players' names and scores, the action label
 * and sprite, the highlight and the round pellets. It then moves its Saved subscription onto the
 * new challenge and recomputes whether the poke button shows. VGetReferences must have filled the
 * fields from the child objects before the property is set. ACT_Poke and ACT_EnterChallenge pass
 * the row's current challenge to PokeAction and EnterChallengeAction subscribers.
 */
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;
using Lib.Utils.Timer;
using SOLLETRO.Localization;
using System;


namespace Quiz.GameView.Challenges
{
	public class GVChallengeOverview : GameBehaviour
	{
		public const float LINE_HEIGHT = 2.25f;
		private const string GAME_OBJECT_PREFIX = "Challenge: ";
		
		private const string KEY_CHALLENGE_STATE_ROUND = "challenge.overview.stateRound";
		private const string KEY_CHALLENGE_ENDED = "challenge.overview.ended";
		private const string KEY_CHALLENGE_YOURTURN = "challenge.overview.play";
		private const string KEY_CHALLENGE_WAIT = "challenge.overview.wait";
		private const string KEY_CHALLENGE_VICTORY = "challenge.overview.victory";
		private const string KEY_CHALLENGE_DEFEAT = "challenge.overview.defeat";
		private const string KEY_CHALLENGE_DRAW = "challenge.overview.draw";
		
		private const string SPRITE_CHALLENGE_PLAY = "challenge-overview-control-play";
		private const string SPRITE_CHALLENGE_WAIT = "challenge-overview-control-wait";
		private const string SPRITE_CHALLENGE_VICTORY = "challenge-overview-control-victory";
		private const string SPRITE_CHALLENGE_DEFEAT = "challenge-overview-control-defeat";
		private const string SPRITE_CHALLENGE_DRAW = "challenge-overview-control-draw";
		
		// States
		private tk2dTextMesh m_state;
		
		// Player
		private tk2dTextMesh m_playerName;
		private tk2dTextMesh m_playerScore;
		private tk2dSprite[] m_playerPills;
		
		// Opponent
		private tk2dTextMesh m_opponentName;
		private tk2dTextMesh m_opponentScore;
		private tk2dSprite[] m_opponentPills;
		
		// Button
		private tk2dSprite m_button;
		private tk2dTextMeshLocalized m_actionLabel;
		private tk2dTextMesh m_actionText;
		private Challenge m_challenge;
		private GameObject m_highlight;
		
		//Extra
		private GameObject m_pokeButton;
		
		public event ChallengeHandler EnterChallengeAction;
		public event ChallengeHandler PokeAction;
		
		public Challenge Challenge
		{
			get
			{
				return m_challenge;
			}
			
			set
			{
				name = GAME_OBJECT_PREFIX + value.m_id;

				// An ended challenge shows the ended text; otherwise the round label is followed
				// by the one-based round number, so m_currentRoundIndex 0 shows as round 1.
				m_state.text = value.m_ended? Localize.instance.ThatString(KEY_CHALLENGE_ENDED) : Localize.instance.ThatString(KEY_CHALLENGE_STATE_ROUND) + " " + (value.m_currentRoundIndex + 1);
				
				m_playerName.text = value.CurrentPlayer.m_login;
				m_playerScore.text = value.GetChallengeScoreOf(value.m_currentNumber).ToString();
				
				m_opponentName.text = value.Opponent.m_login;
				m_opponentScore.text = value.GetChallengeScoreOf(value.m_opponentNumber).ToString();
				
				// The label text is black only for an ended draw and white in every other state.
				m_actionText.color = value.m_ended && value.IsADraw() ? Color.black : Color.white;

				// The label key here and the sprite on the next statement follow the same decision
				// and must be kept in step. For an ended challenge it is draw, then victory, then
				// defeat; for a running one it is play on my turn and wait otherwise.
				m_actionLabel.LocalizedKey =  value.m_ended? value.IsADraw() ? KEY_CHALLENGE_DRAW : value.DidIWin() ? KEY_CHALLENGE_VICTORY: KEY_CHALLENGE_DEFEAT : value.IsMyTurn() ? KEY_CHALLENGE_YOURTURN : KEY_CHALLENGE_WAIT;

				m_button.SetSprite(value.m_ended? value.IsADraw() ? SPRITE_CHALLENGE_DRAW : value.DidIWin() ? SPRITE_CHALLENGE_VICTORY : SPRITE_CHALLENGE_DEFEAT : value.IsMyTurn() ? SPRITE_CHALLENGE_PLAY : SPRITE_CHALLENGE_WAIT);
				
				m_highlight.SetActive(value.m_highlighted);
				
				if(value.m_ended)
				{
					HidePills(m_playerPills);
					HidePills(m_opponentPills);
				}
				else
				{
					// Both pellet counts start at the current round index, and one side gets one
					// extra lit pellet. Example: round index 1, current number 1, not my turn
					// gives 2 player pellets and 1 opponent pellet. As player 2 on my turn, the
					// opponent gets the extra one instead.
					int playerIndex = value.m_currentRoundIndex,
						opponentIndex = value.m_currentRoundIndex;
					
					if (value.m_currentNumber.Equals(1))
					{
						if(!value.IsMyTurn())
							playerIndex++;
					}
					else
					{
						if(value.IsMyTurn())
							opponentIndex++;
					}
					
					// SetPillsAt shows both arrays again, which undoes HidePills if this row last
					// showed an ended challenge.
					SetPillsAt(m_playerPills, playerIndex);
					SetPillsAt(m_opponentPills, opponentIndex);
				}
					
				// The handler leaves the previous challenge, so only the shown challenge's saves
				// run CheckPokeButton, once each.
				if (m_challenge != null)
					m_challenge.Saved -= OnChallengeSaved;
				value.Saved += OnChallengeSaved;
				
				m_challenge = value;
				
				// CheckPokeButton reads m_challenge, so it must run after the assignment above.
				CheckPokeButton();
			}
		}
		

		/// <summary>
		/// Every path must exist under this object: Find would return null and the .gameObject
		/// access would throw. The action label and action text are two components on the same
		/// Label object.
		/// </summary>
		protected override void VGetReferences()
		{
			m_state = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Round state/State").gameObject);
			
			m_playerName = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Player/Name").gameObject);
			m_playerScore = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Player/Score").gameObject);
			
			m_opponentName = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Opponent/Name").gameObject);
			m_opponentScore = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Opponent/Score").gameObject);
			
			m_button = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Button container/Button").gameObject);
			m_actionLabel = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Button container/Button/Label").gameObject);
			m_actionText = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Button container/Button/Label").gameObject);
			m_highlight = transform.Find("Button container/Button/Highlight").gameObject;
			
			// Each side has exactly three pellets; a rank of 3 or more lights all of them.
			m_playerPills = new tk2dSprite[3];
			m_playerPills[0] = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Player/Round pellets/Pellet 1").gameObject);
			m_playerPills[1] = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Player/Round pellets/Pellet 2").gameObject);
			m_playerPills[2] = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Player/Round pellets/Pellet 3").gameObject);
			
			m_opponentPills = new tk2dSprite[3];
			m_opponentPills[0] = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Opponent/Round pellets/Pellet 1").gameObject);
			m_opponentPills[1] = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Opponent/Round pellets/Pellet 2").gameObject);
			m_opponentPills[2] = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Opponent/Round pellets/Pellet 3").gameObject);

			m_pokeButton = transform.Find("Poke").gameObject;
			
		}
		
		/// <summary>
		/// Both pellet arrays are made visible whatever array is passed. Then each pellet at an
		/// index below rank is enabled, so rank 2 enables pellets 0 and 1 and disables pellet 2.
		/// </summary>
		private void SetPillsAt(tk2dSprite[] pills, int rank)
		{
			ShowPills(m_playerPills);
			ShowPills(m_opponentPills);
			
			for (int i=0; i < pills.Length; i++)
			{
				if (i < rank)
					pills[i].SetSprite("round-pellet-enable");
				else
					pills[i].SetSprite("round-pellet-disable");
			}
		}
		
		private void ShowPills(tk2dSprite[] pills)
		{
			ChangePillsVisibility(pills, true);
		}
		private void HidePills(tk2dSprite[] pills)
		{
			ChangePillsVisibility(pills, false);
		}
		
		private void ChangePillsVisibility(tk2dSprite[] pills, bool visible)
		{
			for (int i=0; i < pills.Length; i++)
			{
				pills[i].gameObject.SetActive(visible);
			}
		}

		#region LOGIC
		
		private void CheckPokeButton()
		{
			// The poke button shows only for a challenge that has not ended, is not on my turn,
			// has not been poked yet and reports itself saved.
			m_pokeButton.SetActive(!m_challenge.m_ended && !m_challenge.IsMyTurn() && !m_challenge.m_poked && m_challenge.IsSaved());
		}
		
		#endregion
		
		#region ACTIONS
		
		private void ACT_Poke()
		{
			// The animation trigger fires and the event is raised at once, while the poke button
			// is hidden only after a 1.15 second delay.
			GetComponent<Animator>().SetTrigger("Poke");
			TimerUtil.instance.CreateDelay(1.15f, () => {m_pokeButton.SetActive(false);});
			
			OnPoke(m_challenge);
		}
		
		private void ACT_EnterChallenge()
		{
			OnChallengeEntered(m_challenge);
		}
		
		#endregion
		
		#region HANDLERS
		
		/// <summary>
		/// Raises PokeAction with the row's current challenge; with no subscribers nothing happens.
		/// </summary>
		private void OnPoke(Challenge challenge)
		{
			if (PokeAction != null)
			{
				PokeAction(m_challenge);
			}
		}
		
		/// <summary>
		/// Runs on each save of the shown challenge, so the poke button follows changes to its
		/// saved and poked state.
		/// </summary>
		private void OnChallengeSaved(object sender, EventArgs e)
		{
			CheckPokeButton();
		}
		
		private void OnChallengeEntered(Challenge challenge)
		{
			if (EnterChallengeAction != null)
			{
				EnterChallengeAction(challenge);
			}
		}
		
		#endregion
	}
}
