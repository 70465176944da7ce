/*
 * Shows the player's achievements as a scrolling list grouped under titles, above a summary of the
 * player's avatar or leaderboard rank. Assigning Achievements rebuilds the list: old items and
 * titles are destroyed, and new ones are cloned from the two templates and stacked downward in
 * local units. The totals then go to MeasureLength, which sizes the scroll area and the tiled
 * background. Showing the view refreshes the summary from the current player and scrolls back to
 * the start. Clicking an item opens an example popup chosen by its type.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

using SOLLETRO;
using SOLLETRO.Utils;
using SOLLETRO.Localization;

using Quiz.GameView.States;
using Quiz.GameView.Challenges;

namespace Quiz.GameView.Views
{
	// Game View Script
	// Description : Achievements panel
	public class GVViewAchievements : GVView 
	{
		// Templates
		public Transform m_groupTitle;
		public Transform m_achievementListItem;

		// UI
		private tk2dUIScrollableArea m_scrollable;
		private tk2dTiledSprite	m_background;
		/// <summary>
		/// Items and titles are kept so the next rebuild can unsubscribe and destroy them. Both
		/// lists are created in VAwake, so Achievements must not be assigned before VAwake has run.
		/// </summary>
		private List<GVAchievementListItem> m_items;
		private List<Transform> m_groupTitles;

		private List<Achievement> 	m_achievements;
		private Transform			m_achievementsContainer;

		// Avatar summary
		private tk2dSprite m_avatar;
		private tk2dTextMeshLocalized m_title;
		private tk2dTextMeshLocalized m_description;

		public List<Achievement> Achievements 
		{ 
			get 
			{ 
				return m_achievements; 
			} 
			set 
			{ 
				m_achievements = value; 
				// Every assignment rebuilds the whole list, even if the same list is assigned
				// again.
				this.RefillList(); 
			} 
		}

		#region GameBehaviour implementations
		internal override void VAwake ()
		{
			base.VAwake ();
			
			// Contains items
			m_items	= new List<GVAchievementListItem>();
			m_groupTitles = new List<Transform>();
		}

		protected override void VGetReferences ()
		{
			base.VGetReferences ();
			
			m_scrollable 				= GameObjectUtils.GetComponent<tk2dUIScrollableArea>(base.transform.Find("Layout").gameObject);
			m_background				= GameObjectUtils.GetComponent<tk2dTiledSprite>(transform.Find("Layout/Scrollable/Content/Background/Repeatable").gameObject);
			m_achievementsContainer 	= base.transform.Find("Layout/Scrollable/Content/List");

			m_avatar = GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Layout/Scrollable/Content/Avatar summary/Avatar").gameObject);
			m_title = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Layout/Scrollable/Content/Avatar summary/Ranking title").gameObject);
			m_description = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Layout/Scrollable/Content/Avatar summary/Ranking description").gameObject);
		}
		#endregion

		public override void VShow ()
		{
			base.VShow ();

			this.OnCurrentPlayerChanged(GVStatesManager.instance.CurrentPlayer);

			m_scrollable.Value = 0.0f;
		}

		#region Utils methods
		private void ClearList()
		{
			// The loop runs backward so RemoveAt does not shift items not yet visited. Each item
			// is unsubscribed before it is destroyed.
			for(int i = m_items.Count-1; i >= 0; i--)
			{
				GVAchievementListItem item = m_items[i];
				item.ClickAction -= this.OnInfoAction;
				
				m_items.RemoveAt(i);
				item.VDestroyBehaviour();
			}
			// Group titles go too, so a new list does not lay its titles over the old ones
			foreach(Transform title in m_groupTitles)
			{
				Destroy(title.gameObject);
			}
			m_groupTitles.Clear();
		}

		private void RefillList()
		{
			// Empty items
			this.ClearList();
			
			// Contains number of item instanciated
			int itemsCount = 0;

			// View's length change according to number of item
			int numberOfGroup = 0;

			// -1 is the starting value, so the first achievement gets a title unless -1 lies in
			// the animation range.
			int previousType = -1;

			// Top padding
			float posY = -0.75f; 
			
			// Populate
			foreach(Achievement achievement in m_achievements)
			{
				// Create the group title if the type has changed
				if(previousType != achievement.m_type && !AchievementType.GetAnimationRange().Contains(previousType))
				{
					// Instanciate template
					Transform title = (Transform)Instantiate(this.m_groupTitle, Vector3.zero, Quaternion.identity);
					title.transform.parent = m_achievementsContainer.transform;
					m_groupTitles.Add(title);

					// Position it
					posY -= 0.53333336f;
					// Each title takes 0.53 above plus 0.4 below, about 0.93 in all, as MeasureLength
					// allows per group.
					title.localPosition = new Vector3(0.0f, posY, 0.0f);

					posY -= 0.4f;

					// Set the text
					tk2dTextMeshLocalized text = title.GetComponent<tk2dTextMeshLocalized>();
					text.VAwake();
					// The key is built from the numeric type; for example, type 2 gives
					// "achievement.titles.2".
					text.LocalizedKey = "achievement.titles." + achievement.m_type;

					// previousType changes only here, when a title is made. After an
					// animation-type title, the condition above can never be true again, so every
					// later achievement sits under that title whatever its type.
					previousType = achievement.m_type;

					// Update total number of group
					numberOfGroup++;
				}
				
				// Instanciate template
				Transform item = (Transform)Instantiate(this.m_achievementListItem, Vector3.zero, Quaternion.identity);
				GameManager.instance.RegisterBehaviour(item.gameObject, true, true, true);
				GVAchievementListItem script = item.GetComponent<GVAchievementListItem>();
				if(script != null)
				{
					this.m_items.Add(script);
					
					// Give achievement and ckick action
					script.Achievement = achievement;
					script.ClickAction += this.OnInfoAction;

					// Position it
					item.transform.parent = m_achievementsContainer.transform;
					// Each item moves posY down by two 0.7 steps: its centre sits 0.7 below its
					// top, and it takes 1.4 in all. MeasureLength counts items with LINE_HEIGHT,
					// so the two must agree or the scroll length drifts from the laid-out content.
					posY -= 0.7f;
					item.transform.localPosition = new Vector3(0.0f, posY, 0.0f);

					posY -= 0.7f;
					
					itemsCount++;
				}else{
					// A clone without a GVAchievementListItem is destroyed and left out of
					// itemsCount, so it takes no space.
					Destroy(item.gameObject);
				}
			}

			// Change the length of content
			this.MeasureLength(itemsCount, numberOfGroup);
		}

		/// <summary>
		/// Continuing the 8.87 example: the content length becomes 8.07, and at 100 pixels per
		/// meter the background height is 600 + 887 = 1487 pixels. The width is fixed at 751.
		/// </summary>
		private void MeasureLength(int numberOfItems, int numberOfGroups)
		{
			// The background is never shorter than the camera's native height in pixels.
			float minLength = GVCamera.instance.tkCamera.NativeResolution.y;
			float pixelsPerMeter = GVCamera.instance.tkCamera.CameraSettings.orthographicPixelsPerMeter;

			// For example 5 items in 2 groups give 5*1.4 + 2*0.93 = 8.87.
			float length = numberOfItems * GVAchievementListItem.LINE_HEIGHT + numberOfGroups * (0.53333336f + 0.4f);

			// Modify content length (minus the overpadding)
			this.m_scrollable.ContentLength = -0.8f + length;

			// Modify background size
			m_background.dimensions = new Vector2(751.0f, Mathf.Clamp(600.0f + length*pixelsPerMeter, minLength, float.MaxValue));
		}
		#endregion
		
		#region Event methods
		private void OnInfoAction(Achievement achievement)
		{
			// Achievement Example Popup
			GVPopupAchievementExample popup = GVPopupsManager.instance.GetPopup(Popups.ACHIEVEMENT_EXAMPLE) as GVPopupAchievementExample;
			// If the popup is missing under that key or is of another class, the click does
			// nothing.
			if(popup != null)
			{
				// Achievements whose type matches none of the three cases also show the defeat
				// example.
				int type = GVPopupAchievementExample.EXAMPLE_DEFEAT;
				switch(achievement.m_type)
				{
				case AchievementType.ANIMATION_LOSE: type = GVPopupAchievementExample.EXAMPLE_DEFEAT; break;
				case AchievementType.ANIMATION_TAUNT: type = GVPopupAchievementExample.EXAMPLE_TAUNT; break;
				case AchievementType.ANIMATION_WIN: type = GVPopupAchievementExample.EXAMPLE_VICTORY; break;
				}

				popup.Type = type;

				GVPopupsManager.instance.ShowPopup(Popups.ACHIEVEMENT_EXAMPLE);
			}
		}

		private void OnCurrentPlayerChanged(Player player)
		{
			// Default = avatar name
			string titleKeyFormat = "global.avatar.{0}.title";
			string descKeyFormat  = "global.avatar.{0}.description";

			m_avatar.SetSprite(player.Avatar.m_sprite);

			// With a leaderboard rank, the keys name the leaderboard. Without one, they name the
			// avatar level read from its sprite; for example, level 3 gives
			// "global.avatar.3.title".
			Leaderboard? leaderboard = player.GetLeaderboardOrNull();
			if(leaderboard.HasValue)
			{
				if(leaderboard.Value == Leaderboard.AT_PLAYLIST)
				{
					// The localization variable "avatarPlaylist" is set before the keys are
					// assigned. It falls back to the literal "Playlist" when no playlist matches
					// the code.
					Playlist playlist = GVStatesManager.instance.GetPlaylistByCode(player.GetLeaderboardPlaylistCode());
					if(playlist != null)
						Localize.instance.SetVariable("avatarPlaylist", playlist.m_name);
					else
						Localize.instance.SetVariable("avatarPlaylist", "Playlist");
				}
				
				titleKeyFormat = "achievement.title." + leaderboard;
				descKeyFormat  = "achievement.description." + leaderboard;

			}else{
				int level = Avatar.GetLevelFromSprite(player.Avatar.m_sprite);
				titleKeyFormat = string.Format(titleKeyFormat, level);
				descKeyFormat = string.Format(descKeyFormat, level);
			}
			
			m_title.LocalizedKey = titleKeyFormat;
			m_description.LocalizedKey = descKeyFormat;
		}
		#endregion

		#region ACTION methods
		private void ACT_Back()
		{
			GVViewsManager.instance.Back();
		}
		#endregion
	}
}
