/*
 * Collects only a login name for an account created through Facebook. On a create request it runs
 * three checks in turn: empty, length, then forbidden characters. The first check that fails
 * raises FormError with a localization key and stops the request. Only a login that passes all
 * three is sent out through CreateLoginAction, and the field is cleared each time the view is
 * shown.
 */
using UnityEngine;

using System;

using Quiz.GameView.States;
using Quiz.GameView.Common;

using SOLLETRO.Utils;

namespace Quiz.GameView.Views
{
	// Game View Script
	// Description : Creation panel for a new account added with the Facebook
	public class GVViewAccountNewFB : GVView 
	{
		public event ActionPerformedHandler BackAction;
		public event CreateLoginHandler CreateLoginAction;
		public delegate void CreateLoginHandler(string login);
		public event FormErrorHandler FormError;
		public delegate void FormErrorHandler(string errorLocalizedKey);

		// Login field
		private const string 	ERROR_TOO_SHORT = "form.error.tooshort";
		private const string 	ERROR_TOO_LONG = "form.error.toolong";
		private const string 	ERROR_EMPTY = "form.error.empty";
		private const string 	ERROR_INVALID_CHAR_BACKSLASH = "form.error.invalidCharBackSlash";
		private const string	ERROR_INVALID_CHAR_DOUBLEQUOTE = "form.error.invalidCharDoubleQuote";

		/// <summary>
		/// Reads and writes the text input directly, so every check sees exactly what is typed at
		/// that moment.
		/// </summary>
		public string Login { get { return m_login.Text; } set { m_login.Text = value; } }

		// Form fields
		private tk2dUITextInput	m_login;

		protected override void VGetReferences ()
		{
			base.VGetReferences ();

			m_login = GameObjectUtils.GetComponent<tk2dUITextInput>(base.transform.Find("Layout/Form/Login").gameObject);
		}

		public override void VShow ()
		{
			base.VShow ();

			Login = string.Empty;
		}

		#region Action methods
		private void ACT_CreateAccountFB()
		{
			if(!this.CheckEmptyness(true))
				return;

			if(!this.CheckLoginLength())
				return;

            if (!this.CheckInvalidChar())
                return;

			if(this.CreateLoginAction != null)
				this.CreateLoginAction(Login);

		}

        private bool CheckInvalidChar()
        {
            // The backslash is tested first, so a login containing both characters reports only
            // the backslash error.
            if (Login.Contains("\\"))
            {
                OnFormError(ERROR_INVALID_CHAR_BACKSLASH);
                return false;
            }

            else if (Login.Contains("\""))
            {
                OnFormError(ERROR_INVALID_CHAR_DOUBLEQUOTE);
                return false;
            }

            return true;
        }

		/// <summary>
		/// Limits are 3 to 15 characters inclusive. "ab" raises the too-short key, a 16-character
		/// login raises the too-long key, and "abc" passes.
		/// </summary>
		private bool CheckLoginLength()
		{
			// Not empty - already checked
			if(this.Login.Equals(string.Empty))
				return true;

			// Login is too long
			if(Login.Length > 15)
			{
				OnFormError(ERROR_TOO_LONG);
				return false;
				
				// Login is too short
			}else if(Login.Length < 3)
			{
				OnFormError(ERROR_TOO_SHORT);
				return false;
			}

			return true;
		}

		private bool CheckEmptyness(bool alsoPasswordRepeat)
		{
			if(Login.Equals(string.Empty))
			{
				OnFormError(ERROR_EMPTY);
				return false;
			}

			return true;
		}

		/// <summary>
		/// With no subscribers the error key is dropped, but the calling check still returns false.
		/// </summary>
		private void OnFormError(string errorKey)
		{
			if(this.FormError != null)
				this.FormError(errorKey);
		}

		private void ACT_Back()
		{
			if(BackAction != null)
				BackAction();
		}
		#endregion
	}
}
