/*
 * Grid cell variant of the playlist row, with its own child paths. Setup writes the name and picks
 * the background by theme, using the video sprite for Theme.G. It shows the matching update button
 * only for an obsolete playlist. A click raises InstallPlaylistAction for an obsolete playlist and
 * PlaylistSelectedAction otherwise, passing the playlist code.
 */
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;


namespace Quiz.GameView.Challenges
{
	public class GVPlaylistGridItem : GVPlaylistAbstractItem
	{
		private const string SPRITE_MUSIC = "control-playlist";
		private const string SPRITE_MOVIE = "control-playlist-video";
		
		public const float LINE_HEIGHT = 1.75f;
		public const float COL_WIDTH = 2.5f;
		
		private GameObject m_buttonUpdate;
		private GameObject m_buttonUpdateMovie;
		private tk2dSprite m_playlistType;
		
		public event PlaylistActionHandler PlaylistSelectedAction;
		public event PlaylistActionHandler InstallPlaylistAction;

		protected override void VGetReferences()
		{
			m_name = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Name").gameObject);
			m_difficulty = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Difficulty/Name").gameObject);
			
			m_difficultyIcons[0] = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Difficulty/Level 1").gameObject);
			m_difficultyIcons[1] = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Difficulty/Level 2").gameObject);
			m_difficultyIcons[2] = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Difficulty/Level 3").gameObject);
			
			m_playlistType = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Background").gameObject);
			
			// The update buttons are optional in the prefab, so each is looked up only if present.
			if (transform.Find("Update") != null)
				m_buttonUpdate = transform.Find("Update").gameObject;
			
			if (transform.Find("Update video") != null)
				m_buttonUpdateMovie = transform.Find("Update video").gameObject;
		}
		
		protected override void Setup()
		{
			m_name.text = m_playlist.m_name;
			
			if(m_playlist.m_theme == Theme.G)
			{
				m_playlistType.SetSprite(SPRITE_MOVIE);
			}
			else
			{
				m_playlistType.SetSprite(SPRITE_MUSIC);
			}
			
			// Update buttons are toggled only when both exist; if either is missing, neither is
			// touched.
			if (m_buttonUpdate != null && m_buttonUpdateMovie != null)
			{
				if (m_playlist.m_theme == Theme.G)
				{
					m_buttonUpdateMovie.SetActive(m_playlist.m_obsolete);
					m_buttonUpdate.SetActive(false);
				}
				else
				{
					m_buttonUpdate.SetActive(m_playlist.m_obsolete);
					m_buttonUpdateMovie.SetActive(false);
				}
			}
		}
		
		#region ACTIONS
		
		/// <summary>
		/// With no subscriber for the chosen event, the click does nothing.
		/// </summary>
		private void ACT_SelectPlaylist()
		{
			if(m_playlist.m_obsolete)
			{
				if (InstallPlaylistAction != null)
				{
					InstallPlaylistAction(m_playlist.m_code);
				}
			}
			else
			{
				if (PlaylistSelectedAction != null)
				{
					PlaylistSelectedAction(m_playlist.m_code);
				}
			}
		}
		
		#endregion
	}
}
