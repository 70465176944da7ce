/*
 * List row variant of the playlist row, whose button icon, background, lock icon, badges and text
 * colours come from the deleted, locked, downloaded, obsolete and local flags. Deleted takes
 * precedence over locked, and locked over the downloaded and obsolete states. ACT_ClickAction maps
 * a click to uninstall, info or install, matching the icon the row shows. The playable text
 * colours are read from the prefab in VGetReferences so that Setup can restore them when a row is
 * reused.
 */
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;
using SOLLETRO.Localization;


namespace Quiz.GameView.Challenges
{
	public class GVPlaylistListItem : GVPlaylistAbstractItem
	{
		public const float LINE_HEIGHT = 1f;
		
		private const string SPRITE_DELETE = "icon-remove";
		private const string SPRITE_ADD = "icon-add";
		private const string SPRITE_UPDATE = "icon-update";
		private const string SPRITE_INFO = "icon-info";
		
		private const string SPRITE_DOWNLOADED = "playlist-pack-bg-playable";
		private const string SPRITE_AVAILABLE = "playlist-pack-bg-downloadable";
		
		private const string SPRITE_MUSIC = "playlist-pack-control-action";
		private const string SPRITE_MOVIE = "playlist-pack-video-control-action";
		
		private const string SPRITE_LOCKED = "playlist-pack-bg-locked";
		
		/// <summary>
		/// Colours are given as 0 to 255 channel values divided by 255.
		/// </summary>
		private Color m_availableNameColor = new Color(47 / 255f, 117 / 255f, 120 / 255f, 1f);
		private Color m_lockedColor = new Color(27 / 255f, 71 / 255f, 75 / 255f, 1f);
		private Color m_availableDifficultyColor = new Color(237 / 255f, 1f, 38 / 255f, 1f);
		private Color m_playableNameColor;
		private Color m_playableDifficultyColor;
		
		private tk2dSprite m_buttonSprite;
		private tk2dSprite m_background;
		private tk2dSprite m_lockedIcon;

		private tk2dSprite m_playlistType;

		private GameObject m_badgeObsolete;
		private tk2dTextMeshLocalized m_badgeObsoleteText;

		private GameObject m_badgeDeleted;
		private tk2dTextMeshLocalized m_badgeDeletedText;
		
		public event PlaylistActionHandler InstallAction;
		public event PlaylistActionHandler UninstallAction;
		public event PlaylistActionHandler InfoAction;
		
		protected override void VGetReferences()
		{
			m_name = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Main/Name").gameObject);
			m_difficulty = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Main/Difficulty/Label").gameObject);
			// The colours the text has in the prefab are kept as the playable colours for Setup to
			// restore.
			m_playableNameColor = m_name.color;
			m_playableDifficultyColor = m_difficulty.GetComponent<tk2dTextMesh>().color;
			
			m_playlistType = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Button").gameObject);
			
			m_difficultyIcons[0] = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Main/Difficulty/Level 1").gameObject);
			m_difficultyIcons[1] = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Main/Difficulty/Level 2").gameObject);
			m_difficultyIcons[2] = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Main/Difficulty/Level 3").gameObject);

			m_buttonSprite = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Button/Icon").gameObject);
			m_background = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Main").gameObject);
			m_lockedIcon = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Main/Locker").gameObject);
			
			m_badgeObsolete = transform.Find("Main/Badges/Obsolete").gameObject;
			m_badgeObsoleteText = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(m_badgeObsolete.transform.Find("Badge/Text").gameObject);
			
			m_badgeDeleted = transform.Find("Main/Badges/Deleted").gameObject;
			m_badgeDeletedText = SOLLETRO.Utils.GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(m_badgeDeleted.transform.Find("Badge/Text").gameObject);
		}
		
		protected override void Setup()
		{
			m_badgeObsolete.SetActive(false);
			m_badgeDeleted.SetActive(false);
			
			m_name.text = m_playlist.m_name;
			
			// Icon choice: deleted gives remove, then locked gives info. A downloaded playlist
			// gives update if obsolete and remove otherwise, and one not downloaded gives add.
			m_buttonSprite.SetSprite(m_playlist.IsDeleted? SPRITE_DELETE : m_playlist.m_locked? SPRITE_INFO : m_playlist.m_downloaded ? m_playlist.m_obsolete ? SPRITE_UPDATE : SPRITE_DELETE : SPRITE_ADD);
			// The whole button, the icon's parent, is hidden for a local playlist.
			m_buttonSprite.transform.parent.gameObject.SetActive(!m_playlist.m_local);
			
			if(m_playlist.m_theme == Theme.G)
			{
				m_playlistType.SetSprite(SPRITE_MOVIE);
			}
			else
			{
				m_playlistType.SetSprite(SPRITE_MUSIC);
			}
			
			// Background choice: deleted gives downloadable and locked gives locked. Downloaded
			// and current gives playable, and every other case gives downloadable.
			m_background.SetSprite(m_playlist.IsDeleted ? SPRITE_AVAILABLE : m_playlist.m_locked ? SPRITE_LOCKED : m_playlist.m_downloaded? m_playlist.m_obsolete? SPRITE_AVAILABLE : SPRITE_DOWNLOADED : SPRITE_AVAILABLE);
			m_lockedIcon.gameObject.SetActive(m_playlist.m_locked && !m_playlist.IsDeleted);

			// The obsolete badge shows only for a playlist that is neither deleted nor locked; the
			// deleted badge follows the deleted flag alone.
			m_badgeObsolete.SetActive(m_playlist.m_obsolete && !m_playlist.IsDeleted && !m_playlist.m_locked);
			m_badgeDeleted.SetActive(m_playlist.IsDeleted);

			m_badgeObsoleteText.Refresh();
			m_badgeDeletedText.Refresh();
			
			// Colours start from the row's own, the playable ones, so a reused row drops the
			// colours of its previous playlist.
			m_name.color = m_playableNameColor;
			m_difficulty.GetComponent<tk2dTextMesh>().color = m_playableDifficultyColor;
			// Deleted, not downloaded or obsolete playlists switch to the available colours.
			if(m_playlist.IsDeleted || !m_playlist.m_downloaded || m_playlist.m_obsolete)
			{
				m_name.color = m_availableNameColor;
				m_difficulty.GetComponent<tk2dTextMesh>().color = m_availableDifficultyColor;
			}
			
			// Checked last, so the locked colour overrides the available colours for any locked
			// playlist that is not deleted.
			if (m_playlist.m_locked && !m_playlist.IsDeleted)
			{
				m_name.color = m_lockedColor;
				m_difficulty.GetComponent<tk2dTextMesh>().color = m_lockedColor;
			}
		}
		
		#region ACTIONS
		
		private void ACT_ClickAction()
		{
			// Uninstall fires for a deleted playlist or one that is downloaded, current and
			// unlocked, matching the remove icon. Otherwise a locked playlist raises InfoAction,
			// and the remaining cases, not downloaded or obsolete, raise InstallAction. Each event
			// is raised only if it has subscribers.
			if (m_playlist.IsDeleted || (m_playlist.m_downloaded && !m_playlist.m_obsolete && !m_playlist.m_locked))
			{
				if (UninstallAction != null)
				{
					UninstallAction(m_playlist.m_code);
				}
			}
			else
			{
				if (m_playlist.m_locked)
				{
					if(InfoAction != null)
					{
						InfoAction(m_playlist.m_code);
					}
				}
				else
				{
					if (InstallAction != null)
					{
						InstallAction(m_playlist.m_code);
					}
				}
			}
		}
		
		#endregion
	}
}
