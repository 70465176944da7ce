/*
 * Playlist grid screen that rebuilds a two-column grid whenever the states manager reports a new
 * playlist list, keeping only playlists that are downloaded, not deleted and not locked. Each cell
 * is a GVPlaylistGridItem whose select and install callbacks are passed out through this view's
 * events, and the playlists button is moved below the last row. A badge counts playlists needing
 * attention, and the title is hidden for multiplayer challenges.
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
    public class GVViewPlaylistSelection : GVView
    {
        public Transform m_gridItem;
        Transform m_playlistsContainer;
        Transform m_playlistsButton;

        List<GVPlaylistGridItem> m_items;
        tk2dUIScrollableArea m_scrollableArea;
        tk2dTextMesh m_label;
        tk2dTextMesh m_playlistsBadge;

        #region EVENTS

        public event PlaylistActionHandler PlaylistSelectedAction;
        public event PlaylistActionHandler PlaylistInstalledAction;
        public event ActionPerformedHandler BackAction;
        public event EventHandler PlaylistsAction;

        #endregion

        #region UNITY_BEHAVIOURS

        internal override void VAwake()
        {
            base.VAwake();
            m_items = new List<GVPlaylistGridItem>();

            // Subscribed on awake, so the grid, badge and title follow the states manager for the
            // lifetime of this view.
            GVStatesManager.instance.CurrentPlaylistsChanged += OnCurrentPlaylistsChanged;
            GVStatesManager.instance.CurrentChallengeChanged += OnCurrentChallengeChanged;
        }

        #endregion

        protected override void VGetReferences()
        {
            base.VGetReferences();
            m_playlistsContainer = transform.Find("Layout/Scrollable/Playlists");
            m_playlistsButton = transform.Find("Layout/Scrollable/Playlists/Button playlists");
            m_scrollableArea = GameObjectUtils.GetComponent<tk2dUIScrollableArea>(transform.Find("Layout").gameObject);
            m_label = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Layout/Scrollable/Top/Title").gameObject);
            m_playlistsBadge = GameObjectUtils.GetComponent<tk2dTextMesh>(
                transform.Find("Layout/Scrollable/Playlists/Button playlists/Badge/Label")
                .gameObject);
        }

        public override void VShow()
        {
            base.VShow();
            m_scrollableArea.Value = 0;
        }

        void ClearGrid()
        {
            // Walks backwards so RemoveAt never shifts unvisited entries; the selection handler is
            // detached before the item is destroyed.
            for (int i = m_items.Count - 1; i >= 0; i--)
            {
                GVPlaylistGridItem item = m_items[i];
                m_items.RemoveAt(i);
                item.PlaylistSelectedAction -= OnPlaylistSelected;
                item.VDestroyBehaviour();
            }
        }

        void RefillGrid(List<Playlist> playlists)
        {
            ClearGrid();
            int itemsCount = 0;
            foreach (Playlist playlist in playlists)
            {
                // Skipped playlists take no grid slot, so the visible ones pack with no gaps.
                if (!playlist.m_downloaded || playlist.IsDeleted || playlist.m_locked)
                    continue;

                Transform item = Instantiate(m_gridItem, Vector3.zero, Quaternion.identity) as Transform;

                // Tilts each cell 8 degrees about the Z axis.
                item.transform.eulerAngles = new Vector3(0, 0, 8);

                GameManager.instance.RegisterBehaviour(item.gameObject, true, true, true);

                GVPlaylistGridItem itemBehaviour = item.GetComponent<GVPlaylistGridItem>();
                if (itemBehaviour != null)
                {
                    itemBehaviour.Playlist = playlist;
                    itemBehaviour.PlaylistSelectedAction += OnPlaylistSelected;
                    itemBehaviour.InstallPlaylistAction += OnPlaylistInstalled;
                    m_items.Add(itemBehaviour);
                }
                // Placement and counting happen whether or not the cell carries a
                // GVPlaylistGridItem; only cells that do are kept in m_items.
                item.transform.parent = m_playlistsContainer.transform;
                // itemsCount/2 is integer division. The fourth cell (itemsCount 3) lands in column
                // 1 at x = -1 + COL_WIDTH and in row 1 at y = -1 - LINE_HEIGHT.
                item.transform.localPosition = new Vector3(-1 + (itemsCount%2)*GVPlaylistGridItem.COL_WIDTH, -1 - Mathf.RoundToInt(itemsCount/2)*GVPlaylistGridItem.LINE_HEIGHT, 0);
                itemsCount++;
            }
            // Rounds the row count up: 5 cells fill 3 rows and 4 cells fill 2, so the button sits
            // just below the last row.
            int rowCount = itemsCount%2 != 0 ? Mathf.RoundToInt(itemsCount/2) + 1 : Mathf.RoundToInt(itemsCount/2);
            m_playlistsButton.transform.localPosition = new Vector3(0, -1 - rowCount*GVPlaylistGridItem.LINE_HEIGHT);

            //fix the scrollable area length
            MeasureContentLength(itemsCount, 2);
        }

        void MeasureContentLength(int numberOfItems, int itemsPerRow)
        {
            // The same ceiling done in floats: 5 items at 2 per row gives 2.5, which is truncated
            // to 2 and then bumped to 3 because of the fraction.
            float rows = (float)numberOfItems / (float)itemsPerRow;
            int rowCount = (int)rows;
            if ((rows % 1f) != 0f)
                rowCount += 1;

            m_scrollableArea.ContentLength = -3 + (rowCount*GVPlaylistGridItem.LINE_HEIGHT);
        }

        #region CALLBACKS

        void OnCurrentPlaylistsChanged(List<Playlist> playlists)
        {
            RefillGrid(playlists);
            int newPlaylists = 0;
            foreach (Playlist playlist in playlists)
            {
                // Counts unlocked playlists that are either not downloaded, or downloaded but
                // obsolete; locked ones never count.
                newPlaylists += playlist.m_locked ? 0 : !playlist.m_downloaded ? 1 : !playlist.m_obsolete ? 0 : 1;
            }

            // The badge's parent object is hidden when the count is zero, but the label text is
            // still updated.
            m_playlistsBadge.transform.parent.gameObject.SetActive(!newPlaylists.Equals(0));
            m_playlistsBadge.text = newPlaylists.ToString();
        }

        void OnCurrentChallengeChanged(Challenge challenge)
        {
            // A null challenge leaves the title as it was; otherwise the title shows only for
            // non-multiplayer challenges.
            if (challenge != null)
            {
                m_label.gameObject.SetActive(!challenge.IsMultiPlayer());
            }
        }

        #endregion

        #region ACTIONS

        void ACT_Playlists()
        {
            if (PlaylistsAction != null)
            {
                // Unlike the other events, this one uses a standard EventHandler and passes this
                // view as the sender.
                PlaylistsAction(this, EventArgs.Empty);
            }
        }

        void ACT_Back()
        {
            if (BackAction != null)
            {
                BackAction();
            }
        }

        void OnPlaylistInstalled(string code)
        {
            if (PlaylistInstalledAction != null)
            {
                PlaylistInstalledAction(code);
            }
        }

        void OnPlaylistSelected(string code)
        {
            if (PlaylistSelectedAction != null)
            {
                PlaylistSelectedAction(code);
            }
        }

        #endregion
    }
}
