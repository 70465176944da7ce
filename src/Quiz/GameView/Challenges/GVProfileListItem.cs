using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;

namespace Quiz.GameView.Challenges
{
	/// <summary>
	/// Row of the friend selection list. A click on the row selects the player; its button removes
	/// a friend or adds a player who is not one yet (ProfileMode). Refresh fills the row from Player.
	/// </summary>
	public class GVProfileListItem : GameBehaviour
	{
		private const string SPRITE_ADD = "icon-add";
		private const string SPRITE_REMOVE = "icon-remove";

		private tk2dSprite m_avatar;
		private tk2dTextMesh m_login;
		private tk2dSprite m_buttonSprite;
		private GameObject m_background;

		private Player m_player;
		private int m_mode;

		public event ProfileActionHandler ProfileSelectedAction;
		public event ProfileActionHandler ProfileRemovedAction;
		public event ProfileActionHandler ProfileAddedAction;

		/// <summary>
		/// Only stored: Refresh shows it.
		/// </summary>
		public Player Player
		{
			set{ m_player = value; }
		}

		/// <summary>
		/// Alternance in the background
		/// </summary>
		public bool IsEven{ set{ m_background.SetActive(value); } }

		protected override void VGetReferences()
		{
			base.VGetReferences();
			m_avatar = GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Avatar").gameObject);
			m_login = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Player name").gameObject);
			m_buttonSprite = GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Button/Icon").gameObject);
			m_background = transform.Find("Background").gameObject;
		}

		/// <summary>
		/// A friend of the current player gets the remove button, anyone else the add button.
		/// </summary>
		public void Refresh()
		{
			m_login.text = m_player.m_login;
			m_avatar.SetSprite(m_player.Avatar.m_sprite);

			m_mode = m_player.m_inMyFriendList ? ProfileMode.REMOVE : ProfileMode.ADD;
			m_buttonSprite.SetSprite(m_mode == ProfileMode.REMOVE ? SPRITE_REMOVE : SPRITE_ADD);
		}

		#region ACTIONS

		private void ACT_Select()
		{
			if (ProfileSelectedAction != null)
			{
				ProfileSelectedAction(m_player.m_id);
			}
		}

		private void ACT_ClickAction()
		{
			if (m_mode == ProfileMode.REMOVE)
			{
				if (ProfileRemovedAction != null)
				{
					ProfileRemovedAction(m_player.m_id);
				}
			}
			else
			{
				if (ProfileAddedAction != null)
				{
					ProfileAddedAction(m_player.m_id);
				}
			}
		}

		#endregion
	}
}
