/*
 * Account creation panel. It clears the embedded user form each time it is shown and passes the
 * form's create request straight out through CreateAction. Both of its actions return to whichever
 * menu suits the current login state.
 */
using UnityEngine;


using Quiz.GameView.States;
using Quiz.GameView.Common;

using SOLLETRO.Utils;

namespace Quiz.GameView.Views
{
	// Game View Script
	// Description : Creation panel for a new user account
	public class GVViewAccountNew : GVView 
	{
		public event CreateActionHandler CreateAction;

		// Form
		private GVUserForm m_form;

		internal override void VAwake ()
		{
			base.VAwake ();

			// The form is looked up here, just before its event is wired, rather than in a
			// separate reference step.
			m_form = GameObjectUtils.GetComponent<GVUserForm>(base.transform.Find("Layout/Form").gameObject);

			m_form.CreateAction += (login, email, password) => { 
				if(this.CreateAction != null)
					this.CreateAction(login, email, password); 
			};
		}

		public override void VShow ()
		{
			base.VShow ();

			m_form.Reset();
		}

		#region Action methods
		private void ACT_CreateAccount()
		{
			GVViewsManager.instance.SwitchToMenu();
		}

		private void ACT_Back()
		{
			GVViewsManager.instance.SwitchToMenu();
		}
		#endregion
	}
}
