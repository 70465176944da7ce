/*
 * Fills one row of the track list from a Question. A mini-challenge question shows a localized
 * name for its kind; any other question shows the track's artist and title with a correct or wrong
 * marker. Assigning Question runs Setup, so VGetReferences must already have gathered the child
 * objects. The control button shows play or stop through IsPlaying, and ACT_ClickAction raises
 * PlayAction or StopAction depending on that state. Nothing in this class changes IsPlaying on a
 * click, so whoever handles the event has to set it.
 */
using UnityEngine;
using SOLLETRO;
using Quiz.GameView.Themes;
using Quiz.GameView.States;
using SOLLETRO.Utils;
using SOLLETRO.Localization;
using Quiz.GameView;

namespace Quiz.GameView.Challenges
{
	/// <summary>
	/// Item wich represents a track for the track list.
	/// </summary>
	public class GVTrackListItem : GameBehaviour
	{
		public const float LINE_HEIGHT = 0.9f;
		
		private const string QUESTION_CORRECT = "questions-overview-correct";
		private const string QUESTION_WRONG = "questions-overview-wrong";
		private const string QUESTION_MINI_CHALLENGE = "questions-overview-mini";
		
		private const string CONTROL_PLAY = "control-track-play";
		private const string CONTROL_STOP = "control-track-stop";
		
		private const string KEY_TRACK_NOT_FOUND = "global.message.error.2000";
		private const string KEY_MINI_YELL = "global.mini.yell";
		private const string KEY_MINI_TAP = "global.mini.tap";
		private const string KEY_MINI_SHAKE = "global.mini.shake";
		private const string KEY_MINI_SWIPE = "global.mini.swipe";
		
		private const string DELIMITER = " - ";
		
		/// <summary>
		/// Raised on a click while IsPlaying is false, with this row's question and the row itself.
		/// </summary>
		public event PlayActionHandler PlayAction;
		
		/// <summary>
		/// Raised on a click while IsPlaying is true.
		/// </summary>
		public event ActionPerformedHandler StopAction;
		
		private tk2dTextMesh m_songTitle;
		private tk2dTextMeshLocalized m_miniName;
		
		private tk2dSprite m_buttonSprite;
		private tk2dSprite m_trackBackground;
		private tk2dSprite m_stateSprite;
		
		private Question m_question;
		public Question Question
		{
			get{ return m_question; }
			set{ m_question = value; Setup(); }
		}
		
		private bool m_isPlaying = false;

		private GameObject m_miniContainer;
		private GameObject m_trackContainer;
		
		public bool IsPlaying
		{
			get{ return m_isPlaying; }
			set
			{
				m_buttonSprite.SetSprite(!value ? CONTROL_PLAY : CONTROL_STOP);
				m_isPlaying = value;
			}
		}
		
		public Color Color
		{
			set{ m_songTitle.color = value; }
		}
		
		protected override void VGetReferences()
		{
			m_trackContainer = transform.Find("Track").gameObject;
			m_songTitle = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Track/Info").gameObject);
			m_buttonSprite = GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Track/Control").gameObject);
			m_trackBackground = GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Track/Background").gameObject);
			m_stateSprite = GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Track/State").gameObject);

			m_miniContainer = transform.Find("Mini challenge").gameObject;
			m_miniName = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Mini challenge/Info").gameObject);
		}
		
		private void Setup()
		{			
			tk2dSpriteCollectionData collection = GVThemeManager.instance.SpriteCollection;
			
			// Exactly one of the two containers is visible, depending on whether the question is a
			// mini challenge.
			m_miniContainer.SetActive(m_question.IsAMiniChallenge());
			m_trackContainer.SetActive(!m_question.IsAMiniChallenge());
			
			if(m_question.IsAMiniChallenge())
			{
				// Falls back to the shake label when the type matches none of the cases below.
				string key = KEY_MINI_SHAKE;
				switch(m_question.m_type)
				{
					case MiniChallengeType.YELL:
					{
						key = KEY_MINI_YELL;					
						break;
					}
					case MiniChallengeType.TAPTAP:
					{
						key = KEY_MINI_TAP;					
						break;
					}
					case MiniChallengeType.SHAKE:
					{
						key = KEY_MINI_SHAKE;					
						break;
					}
					case MiniChallengeType.SWIPE:
					{
						key = KEY_MINI_SWIPE;					
						break;
					}
				}
				
				m_miniName.LocalizedKey = key;
			}
			else
			{
				// Track zone
				Track track = GVStatesManager.instance.CurrentChallenge.m_playlist.GetTrack(m_question.m_trackPath);
				// A track that is not in the current challenge's playlist shows the localized
				// error text instead of a title.
				if(track != null)
				{
					// The artist is prefixed only when it is non-empty, so artist A and song S
					// give "A - S", and an empty artist gives just "S".
					m_songTitle.text = track.m_artist != string.Empty ? track.m_artist + DELIMITER + track.m_songName : track.m_songName;
				}
				else
				{
					m_songTitle.text = Localize.instance.ThatString(KEY_TRACK_NOT_FOUND);
				}
				// Uses the current player's answer. Any score above zero counts as correct, so a
				// score of exactly 0 shows the wrong marker.
				bool isCorrect = m_question.GetAnswerOf(GVStatesManager.instance.CurrentChallenge.m_currentNumber).m_score > 0f;
				m_stateSprite.SetSprite(!isCorrect ? QUESTION_WRONG : QUESTION_CORRECT);
				GVThemeSprite stateSpriteTheme = m_stateSprite.GetComponent<GVThemeSprite>();
				GVThemeSprite trackBackgroundTheme = m_trackBackground.GetComponent<GVThemeSprite>();
				
				// The theme components are optional. When present, they get the theme manager's
				// sprite collection after the state sprite has been chosen.
				if(stateSpriteTheme != null)
				{
					stateSpriteTheme.ChangeSprite(collection);
				}
				if(trackBackgroundTheme != null)
				{
					trackBackgroundTheme.ChangeSprite(collection);
				}
			}
		}
		
		private void ACT_ClickAction()
		{
			// With no handler attached, a click in that state does nothing.
			if(!m_isPlaying && PlayAction != null)
			{
				PlayAction.Invoke(m_question, this);
			}
			else if(m_isPlaying && StopAction != null)
			{
				StopAction.Invoke();
			}
		}

		public delegate void PlayActionHandler(Question question, GVTrackListItem listItem);
	}
}
