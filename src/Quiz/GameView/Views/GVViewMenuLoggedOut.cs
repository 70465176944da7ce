/*
 * Serves the menu shown to a logged-out player. Login form submissions and the Facebook, solo and
 * forgot-password buttons are passed on through this view's events. The account-creation, playlist
 * and more buttons switch views directly through the views manager. A badge counts the playlists
 * that need attention each time the current playlist list changes. The form and badge are looked
 * up by hierarchy path in VGetReferences, and VAwake uses the form, so it must already be set when
 * VAwake runs.
 */
using SOLLETRO.Localization;
using SOLLETRO.Utils;
using Quiz.GameView.Common;
using Quiz.GameView.States;
using System.Collections.Generic;
using UnityEngine;
using Facebook.MiniJSON;
using System;

namespace Quiz.GameView.Views
{
    public class GVViewMenuLoggedOut : GVView
    {
        public event ActionPerformedHandler SoloAction;
        private tk2dTextMesh m_playlistsBadge;
        private GVUserForm m_loginForm;

        public event LoginActionHandler LoginAction;
        public event ActionPerformedHandler FacebookLogin;
        public event ActionPerformedHandler ForgotAction;

        internal override void VAwake()
        {
            base.VAwake();

            // Re-raises the form's submission as this view's LoginAction. The null check happens
            // at call time, so only handlers subscribed when the form fires are called.
            m_loginForm.LoginAction += delegate(string login, string password)
            {
                if (LoginAction != null)
                {
                    LoginAction(login, password);
                }
            };

            GVStatesManager.instance.CurrentPlaylistsChanged += OnCurrentPlaylistsChanged;
        }

        protected override void VGetReferences()
        {
            base.VGetReferences();
            m_loginForm = GameObjectUtils.GetComponent<GVUserForm>(transform.Find("Layout/Content/Form").gameObject);
            m_playlistsBadge = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Layout/Bottom/Button Playlists container/Background/Badge/Label").gameObject);
        }

        public override void VShow()
        {
            base.VShow();
            // Clears the form each time the view appears, so earlier input is not left in it.
            m_loginForm.Reset();
        }

        #region EVENTS
        public void OnCurrentPlaylistsChanged(List<Playlist> playlists)
        {
            int unopenedCount = 0;
            foreach (Playlist p in playlists)
            {
                // A playlist counts only when it is unlocked and is either not downloaded or
                // obsolete. For example, the list (locked), (unlocked, not downloaded) and
                // (unlocked, downloaded, obsolete) gives 1 + 1 = 2.
                unopenedCount += (!p.m_locked) ? ((!p.m_downloaded) ? (1) : ((p.m_obsolete) ? (1) : (0))) : (0);
            }
            // The label's parent is the badge object, so a zero count hides the whole badge, while
            // the label text is still set to "0".
            m_playlistsBadge.transform.parent.gameObject.SetActive(!unopenedCount.Equals(0));
            m_playlistsBadge.text = unopenedCount.ToString();
        }
        #endregion

        #region ACTIONS
        /// <summary>
        /// Each event-raising action does nothing when no handler is subscribed.
        /// </summary>
        private void ACT_FacebookLogin()
        {
            if (FacebookLogin != null)
            {
                FacebookLogin();
            }
        }

        private void ACT_NewAccount() { GVViewsManager.instance.SwitchToView(View.ACCOUNT_NEW); }

        private void ACT_MyPlaylists() { GVViewsManager.instance.SwitchToView(View.PLAYLIST_PACK); }

        private void ACT_More() { GVViewsManager.instance.SwitchToView(View.MORE); }

        private void ACT_Solo()
        {
            if (SoloAction != null)
            {
                SoloAction();
            }
        }

        private void ACT_ForgotPassword()
        {
            if (ForgotAction != null)
            {
                ForgotAction();
            }
        }
        #endregion
    }
}
