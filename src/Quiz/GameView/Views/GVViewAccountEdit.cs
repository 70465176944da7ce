/*
 * Edits the current player's account. The view passes the embedded user form's edit and erase
 * requests out as its own events, and adds the notification checkbox state to edits. Each time it
 * is shown, it refills the form from the current player and leaves both password fields blank.
 * Whenever the current player changes, it hides the email and password fields if the new player is
 * flagged as a Facebook account.
 */
using UnityEngine;

using System;

using Quiz.GameView.States;
using Quiz.GameView.Common;

using SOLLETRO;
using SOLLETRO.Utils;

namespace Quiz.GameView.Views
{
	// Game View Script
	// Description : Edition panel for a created user account
	public class GVViewAccountEdit : GVView 
	{
		public delegate void EditAccountActionHandler(string login, string email, string password, bool notifications);
		public event EditAccountActionHandler EditAccountAction;

		public event ActionPerformedHandler DisconnectedAction;

		public event EventHandler EraseAction;

		private Transform 			m_notificationText;
		private tk2dUIToggleButton 	m_checkbox;

		// Form
		private GVUserForm			m_form;

		internal override void VAwake ()
		{
			base.VAwake ();

			// m_form must already be set when this runs. The handler reads the checkbox at the
			// moment the form fires, not when it is wired here.
			m_form.EditAction += (login, email, password) => {
				if(this.EditAccountAction != null)
					this.EditAccountAction(login, email, password, m_checkbox.IsOn);
			};
			
			// The event is raised again with this view as sender, so listeners never see the form
			// itself.
			m_form.EraseAction += (sender,e) => {
				if(this.EraseAction != null)
					this.EraseAction(this, EventArgs.Empty);
			};

			GVStatesManager.instance.CurrentPlayerChanged += this.OnCurrentPlayerChanged;
		}

		internal override void VStart ()
		{
			m_notificationText.gameObject.SetActive(true);
			m_checkbox.gameObject.SetActive(true);
		}

		protected override void VGetReferences ()
		{
			base.VGetReferences ();

			m_form = GameObjectUtils.GetComponent<GVUserForm>(base.transform.Find("Layout/Form").gameObject);
			m_notificationText = base.transform.Find("Layout/Form/Notifications");
			m_checkbox = GameObjectUtils.GetComponent<tk2dUIToggleButton>(base.transform.Find("Layout/Form/Checkbox").gameObject);
		}

		public override void VShow ()
		{
			base.VShow ();

			// Reset runs first so that it does not wipe the player data written below.
			m_form.Reset();
			m_form.Login = GVStatesManager.instance.CurrentPlayer.m_login;
			m_form.Email = GVStatesManager.instance.CurrentPlayer.m_email;
			m_checkbox.IsOn = GVStatesManager.instance.CurrentPlayer.m_notifications;

			// The passwords are cleared after the fill, so the form never shows a stored password.
			m_form.Password = string.Empty;
			m_form.PasswordRepeat = string.Empty;
		}

		#region Events methods
		private void OnCurrentPlayerChanged(Player player)
		{
			m_form.IsPasswordFieldShown = !player.IsAFacebookAccount;
			m_form.IsEmailFieldShown =  !player.IsAFacebookAccount;
		}
		#endregion

		#region Action methods
		private void ACT_Disconnect()
		{
			if(DisconnectedAction != null)
				DisconnectedAction();
		}

		private void ACT_Back()
		{
			GVViewsManager.instance.SwitchToView(View.MORE);
		}
		#endregion
	}
}
