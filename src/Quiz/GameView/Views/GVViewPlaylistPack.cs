/*
 * Shows the current playlists as a scrolling list of rows, rebuilt whenever the view states
 * manager reports a new list. Each row is an instance of the m_listItem prefab carrying a
 * GVPlaylistListItem. This view re-raises each row's install, uninstall and info actions with the
 * playlist code, so listeners subscribe once to the view and not to every row. Back and refresh
 * are raised as separate events.
 */
using System;
using System.Collections.Generic;
using SOLLETRO;
using SOLLETRO.Utils;
using Quiz.GameView.Challenges;
using Quiz.GameView.States;
using UnityEngine;

namespace Quiz.GameView.Views
{
    /// <summary>
    /// List of every playlist, one row each, offering install, update, remove or info as the row
    /// decides (GVPlaylistListItem).
    /// </summary>
    public class GVViewPlaylistPack : GVView
    {
        /// <summary>
        /// Prefab cloned once per playlist; it must carry a GVPlaylistListItem, or the clone is
        /// destroyed.
        /// </summary>
        public Transform m_listItem;
        Transform m_playlistsContainer;

        /// <summary>
        /// The rows currently shown, kept so that ClearList can unsubscribe and destroy them.
        /// </summary>
        List<GVPlaylistListItem> m_items;
        tk2dUIScrollableArea m_scrollableArea;

        #region EVENTS

        public event PlaylistActionHandler PlaylistInstallAction;
        public event PlaylistActionHandler PlaylistUninstallAction;
        public event PlaylistActionHandler PlaylistInfoAction;
        public event ActionPerformedHandler RefreshAction;
        public event EventHandler BackAction;

        #endregion

        #region UNITY_BEHAVIOURS

        internal override void VAwake()
        {
            base.VAwake();
            // Created before the subscription below, so a list change can never find m_items null.
            m_items = new List<GVPlaylistListItem>();

            // Subscribed at wake, so the rows are rebuilt even while the view is hidden.
            GVStatesManager.instance.CurrentPlaylistsChanged += OnCurrentPlaylistsChanged;
        }

        #endregion

        protected override void VGetReferences()
        {
            base.VGetReferences();
            m_playlistsContainer = transform.Find("Layout/Scrollable/Playlists");
            m_scrollableArea = GameObjectUtils.GetComponent<tk2dUIScrollableArea>(transform.Find("Layout").gameObject);
        }

        public override void VShow()
        {
            base.VShow();
            // Scrolls back to the top every time the view is shown.
            m_scrollableArea.Value = 0;
        }

        void ClearList()
        {
            // Walks backward, so RemoveAt never shifts an item that has not been visited yet.
            for (int i = m_items.Count - 1; i >= 0; i--)
            {
                GVPlaylistListItem item = m_items[i];
                m_items.RemoveAt(i);
                // Unsubscribed before destruction, so a destroyed row cannot raise actions through
                // this view.
                item.InstallAction -= OnPlaylistInstall;
                item.UninstallAction -= OnPlaylistUninstall;
                item.InfoAction -= OnPlaylistInfo;
                item.VDestroyBehaviour();
            }
        }

        /// <summary>
        /// Every playlist gets a row, one LINE_HEIGHT under the previous one. playlists must not
        /// be null.
        /// </summary>
        void RefillList(List<Playlist> playlists)
        {
            ClearList();
            int itemsCount = 0;
            foreach (Playlist playlist in playlists)
            {
                Transform item = Instantiate(m_listItem, Vector3.zero, Quaternion.identity) as Transform;
                GameManager.instance.RegisterBehaviour(item.gameObject, true, true, true);

                GVPlaylistListItem itemBehaviour = item.GetComponent<GVPlaylistListItem>();
                // A clone without GVPlaylistListItem is destroyed and takes no slot, so the
                // remaining rows stay contiguous.
                if (itemBehaviour != null)
                {
                    itemBehaviour.Playlist = playlist;
                    itemBehaviour.InstallAction += OnPlaylistInstall;
                    itemBehaviour.UninstallAction += OnPlaylistUninstall;
                    itemBehaviour.InfoAction += OnPlaylistInfo;
                    m_items.Add(itemBehaviour);
                    // Parented before positioning, so localPosition is relative to the container.
                    // The third kept row, with itemsCount 2, sits at y = -2 × LINE_HEIGHT.
                    item.transform.parent = m_playlistsContainer.transform;
                    item.transform.localPosition = new Vector3(0, -itemsCount * GVPlaylistListItem.LINE_HEIGHT, 0);
                    itemsCount++;
                }
                else
                {
                    Destroy(item.gameObject);
                }
            }

            // The scroll length covers exactly the rows kept: five rows give 5 × LINE_HEIGHT.
            m_scrollableArea.ContentLength = itemsCount * GVPlaylistListItem.LINE_HEIGHT;
        }

        #region CALLBACKS

        void OnCurrentPlaylistsChanged(List<Playlist> playlists)
        {
            RefillList(playlists);
        }

        #endregion

        #region ACTIONS

        void ACT_Back()
        {
            if (BackAction != null)
            {
                // BackAction is a standard EventHandler, so it passes this view as the sender and
                // no event data.
                BackAction(this, EventArgs.Empty);
            }
        }

        void ACT_Refresh()
        {
            if (RefreshAction != null)
            {
                RefreshAction();
            }
        }

        /// <summary>
        /// These three methods forward a row's action with the playlist code the row gave.
        /// </summary>
        void OnPlaylistInstall(string code)
        {
            if (PlaylistInstallAction != null)
            {
                PlaylistInstallAction(code);
            }
        }

        void OnPlaylistUninstall(string code)
        {
            if (PlaylistUninstallAction != null)
            {
                PlaylistUninstallAction(code);
            }
        }

        void OnPlaylistInfo(string code)
        {
            if (PlaylistInfoAction != null)
            {
                PlaylistInfoAction(code);
            }
        }

        #endregion
    }
}
