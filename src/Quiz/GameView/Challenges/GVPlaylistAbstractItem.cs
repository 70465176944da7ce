/*
 * Base for playlist rows, which fill their widgets from a Playlist when the Playlist property is
 * set. The setter renames the object and keys the difficulty label if a language is loaded. It
 * then calls the subclass Setup and lights the difficulty icons. Each instance re-keys its label
 * on language change from VAwake until OnDestroy.
 */
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;
using SOLLETRO.Localization;


namespace Quiz.GameView.Challenges
{
	public abstract class GVPlaylistAbstractItem : GameBehaviour
	{
		protected const string GAME_OBJECT_PREFIX = "Playlist: ";
		protected const string SPRITE_DIFFICULTY_ON = "playlist-difficulty-enable";
		protected const string SPRITE_DIFFICULTY_OFF = "playlist-difficulty-disable";
		
		protected const string KEY_EASY = "playlist.difficulty.1";
		protected const string KEY_MEDIUM = "playlist.difficulty.2";
		protected const string KEY_HARD = "playlist.difficulty.3";
		
		protected Playlist m_playlist;
		protected tk2dTextMesh m_name;
		protected tk2dTextMeshLocalized m_difficulty;
		protected tk2dSprite[] m_difficultyIcons;
		/// <summary>
		/// The handler is kept so that OnDestroy removes the same delegate instance that VAwake
		/// added.
		/// </summary>
		private OnLanguageChangedHandler m_onLanguageChanged;

		protected abstract void Setup();
	
		public Playlist Playlist
		{
			get
			{
				return m_playlist;
			}
			
			set
			{
				m_playlist = value;
				
				name = GAME_OBJECT_PREFIX + m_playlist.m_code;
				
				// With no current language yet, the label is left unkeyed here and is set by the
				// language-changed handler.
				if(Localize.instance.CurrentLanguage != null)
				{
					SetDifficultyLabel();
				}
				
				Setup();
				SetDifficultyLevel();
			}
		}

		protected override void VGetReferences()
		{
			m_name = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Name").gameObject);
			m_difficulty = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Level/Name").gameObject);

			m_difficultyIcons[0] = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Main/Difficulty/Level 1").gameObject);
			m_difficultyIcons[1] = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Main/Difficulty/Level 2").gameObject);
			m_difficultyIcons[2] = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Main/Difficulty/Level 3").gameObject);
		}
		
		internal override void VAwake()
		{
			// The three-slot array is created before base.VAwake runs, because subclass
			// VGetReferences implementations write into it by index.
			m_difficultyIcons = new tk2dSprite[3];
			
			base.VAwake();
			
			// A subscription is added per instance and removed in OnDestroy. The label is re-keyed
			// only when the language changes.
			m_onLanguageChanged = (language) => SetDifficultyLabel();
			Localize.instance.OnLanguageChanged += m_onLanguageChanged;
		}
		
		internal void OnDestroy()
		{
			Localize.instance.OnLanguageChanged -= m_onLanguageChanged;
		}
		
		/// <summary>
		/// Icon i is on when the level is at least i + 1. Level 2 lights icons 0 and 1 and leaves
		/// icon 2 off; a level of 0 or less lights none.
		/// </summary>
		private void SetDifficultyLevel()
		{
			for (int i=0; i < m_difficultyIcons.Length; i++)
			{
				if (m_playlist.m_difficultyLevel >= i + 1)
				{
					m_difficultyIcons[i].SetSprite(SPRITE_DIFFICULTY_ON);
				}
				else
				{
					m_difficultyIcons[i].SetSprite(SPRITE_DIFFICULTY_OFF);
				}
			}
		}
		
		private void SetDifficultyLabel()
		{
			if(m_playlist != null)
			{
				// Levels outside 1 to 3 match no case and leave the label's previous key in place.
				switch (m_playlist.m_difficultyLevel)
				{
					case 1:
						m_difficulty.LocalizedKey = KEY_EASY;
						break;
					case 2:
						m_difficulty.LocalizedKey = KEY_MEDIUM;
						break;
					case 3:
						m_difficulty.LocalizedKey = KEY_HARD;
						break;
				}
			}
		}
	}
}
