/*
 * Friend picker screen that switches between the player's friend list, a search-results list and a
 * Facebook-styled list through the Mode property, whose setter restyles the label, sprites and
 * buttons. RefillList rebuilds the list from Player objects. It spawns one GVProfileListItem row
 * per player and passes each row's select, remove and add callbacks out through this view's
 * events. Search text is checked for length and forbidden characters before SearchAction is
 * raised, and results come back through ProfilesFound. VAwake subscribes to the states manager's
 * current-player change and uses references resolved in VGetReferences.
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
    public class GVViewFriendSelection : GVView
    {
        /// <summary>
        /// Localization keys handed to SearchError subscribers; the first is used for text shorter
        /// than three characters.
        /// </summary>
        private const string ERROR_TOO_SHORT = "friend.selection.error.tooshort";
        private const string ERROR_INVALID_CHAR_BACKSLASH = "form.error.invalidCharBackSlash";
        private const string ERROR_INVALID_CHAR_DOUBLEQUOTE = "form.error.invalidCharDoubleQuote";
        /// <summary>
        /// Sprite names swapped onto the top and repeatable background parts when switching between
        /// the dark and Facebook styles.
        /// </summary>
        private const string SPRITE_TOP = "filter-dark-end";
        private const string SPRITE_REPEATABLE = "filter-dark-repeatable";
        private const string SPRITE_TOP_FB = "filter-facebook-end";
        private const string SPRITE_REPEATABLE_FB = "filter-facebook-repeatable";
        /// <summary>
        /// Animator bool set true by SetupFacebook and false by SetupBase.
        /// </summary>
        private const string KEY_FB_VISIBLE = "FB Visible";

        /// <summary>
        /// Values understood by the Mode setter; any other value is stored in m_mode but triggers
        /// no setup.
        /// </summary>
        public const int MODE_SELECT = 0;
        public const int MODE_ADD = 1;
        public const int MODE_ADD_FB = 2;

        private class LocalizedKey
        {
            public const string LABEL_FRIENDS_FB = "friend.selection.facebook.label";
            public const string LABEL_FRIENDS = "friend.selection.listTitle";
            public const string LABEL_SEARCH = "friend.selection.search.list.label";
        }

        /// <summary>
        /// Row prefab cloned once per player in RefillList.
        /// </summary>
        public Transform m_friendlistItem;
        Transform m_profilesContainer;
        Transform m_cancelButton;
        Transform m_refreshButton;
        GameObject m_inviteFriendsButton;

        GameObject m_tuto;
        GameObject m_empty;

        List<GVProfileListItem> m_items;
        tk2dUITextInput m_search;
        tk2dUIScrollableArea m_scrollable;
        tk2dSprite m_top;
        tk2dTiledSprite m_background;
        tk2dTiledSprite m_searchBackground;
        tk2dTextMeshLocalized m_label;

        int m_mode;
        /// <summary>
        /// Text of the last query actually sent through SearchAction, compared in OnInputDeselected
        /// so the same query is not sent again.
        /// </summary>
        string m_lastSearch;
        List<Player> m_profilesFound;

        #region EVENTS

        public event SearchActionHandler SearchAction;
        public event SearchErrorHandler SearchError;
        public event ActionPerformedHandler RefreshAction;
        public event ProfileActionHandler FriendSelectedAction;
        public event ProfileActionHandler FriendRemovedAction;
        public event AddFriendActionHandler AddFriendAction;

        public event ActionPerformedHandler BackAction;

        /// <summary>
        /// Возвращает случайного друга
        /// </summary>
        public event ActionPerformedHandler RandomAction;
        /// <summary>
        /// Переключает контроллер на список друзей из Facebook
        /// </summary>
        public event ActionPerformedHandler FacebookAction;
        /// <summary>
        /// Используется при выборе френдов из facebook, даёт запрос на посыл приглашения друзьям
        /// </summary>
        public event ActionPerformedHandler InviteFriendAction;

        #endregion

        #region GETERS_SETTERS

        public List<Player> ProfilesFound
        {
            get { return m_profilesFound; }
            // A null list falls back to the friends list via MODE_SELECT. A non-null list is drawn
            // with select-mode background sizing while m_mode stays as it was, so the tutorial and
            // empty markers still follow the current mode.
            set
            {
                m_profilesFound = value;
                if (value == null)
                {
                    Mode = MODE_SELECT;
                }
                else
                {
                    RefillList(value, MODE_SELECT);
                }
            }
        }

        public int Mode
        {
            get { return m_mode; }
            // m_mode is assigned before the setup call so that RefillList, reached through
            // SetupBase, reads the new mode when toggling the tutorial and empty markers.
            set
            {
                m_mode = value;
                switch (value)
                {
                    case MODE_SELECT:
                        SetupSelect();
                        break;
                    case MODE_ADD:
                        SetupSearch();
                        break;
                    case MODE_ADD_FB:
                        SetupFacebook();
                        break;
                }
            }
        }

        #endregion


        #region UNITY BEHAVIOURS

        internal override void VAwake()
        {
            base.VAwake();
            m_items = new List<GVProfileListItem>();
            // Uses m_cancelButton and m_search, so VGetReferences must have resolved them before
            // this runs.
            m_cancelButton.gameObject.SetActive(false);
            m_lastSearch = string.Empty;
            // From here on, every change of current player rebuilds or redirects this list while
            // the view exists.
            GVStatesManager.instance.CurrentPlayerChanged += OnCurrentPlayerChanged;
            m_search.InputDeselectedEvent += OnInputDeselected;
        }

        #endregion

        protected override void VGetReferences()
        {
            base.VGetReferences();

            // Paths are relative to this view's transform; Transform.Find returns null for a
            // missing path, and the .gameObject calls below would then throw.
            m_profilesContainer = transform.Find("Layout/Scrollable/Content/Friendlist/Friendlist");
            m_inviteFriendsButton = transform.Find("Layout/Scrollable/Content/Button FB Friend container").gameObject;
            m_cancelButton = transform.Find("Layout/Scrollable/Content/Search/Button Cancel controller");
            m_refreshButton = transform.Find("Layout/Scrollable/Content/Friendlist/Button Refresh container");
            m_tuto = transform.Find("Layout/Scrollable/Content/Friendlist/Tuto").gameObject;
            m_empty = transform.Find("Layout/Scrollable/Content/Friendlist/No account").gameObject;

            m_search = GameObjectUtils.GetComponent<tk2dUITextInput>(
                transform.Find("Layout/Scrollable/Content/Search/Field").gameObject);
            m_scrollable = GameObjectUtils.GetComponent<tk2dUIScrollableArea>(transform.Find("Layout").gameObject);
            m_top = GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Layout/Scrollable/Content/Background/Top").gameObject);
            m_background = GameObjectUtils.GetComponent<tk2dTiledSprite>(
                transform.Find("Layout/Scrollable/Content/Background/Repeatable").gameObject);
            m_searchBackground = GameObjectUtils.GetComponent<tk2dTiledSprite>(transform.Find("Layout/Scrollable/Content/Search/BG/Repeatable part").gameObject);
            m_label =
                GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(
                    transform.Find("Layout/Scrollable/Content/Friendlist/Label friendlist").gameObject);
        }

        public override void VShow()
        {
            base.VShow();
            // Every show returns to the friends list, and the scroll value is set to 0.
            Mode = MODE_SELECT;
            m_lastSearch = string.Empty;
            m_scrollable.Value = 0;
        }

        void SetupFacebook()
        {
            // Label tint for the Facebook style; SetupBase applies its own colour.
            Color labelColor = new Color(0.38431373f, 0.49019608f, 0.7921569f, 1f);
            m_inviteFriendsButton.SetActive(true);
            m_label.LocalizedKey = LocalizedKey.LABEL_FRIENDS_FB;
            m_label.GetComponent<tk2dTextMesh>().color = labelColor;
            m_top.SetSprite(SPRITE_TOP_FB);
            m_background.SetSprite(SPRITE_REPEATABLE_FB);
            m_animator.SetBool(KEY_FB_VISIBLE, true);
        }

        void SetupBase()
        {
            Color labelColor = new Color(0.19607843f, 0.5058824f, 0.5254902f, 1f);
            m_inviteFriendsButton.SetActive(false);
            // Rebuilds from the current player's friends with MODE_ADD sizing, so the search
            // background stays at 490 by 50 in both select and search modes.
            RefillList(GVStatesManager.instance.CurrentPlayer.m_friends, MODE_ADD);
            m_label.LocalizedKey = LocalizedKey.LABEL_FRIENDS;
            m_label.GetComponent<tk2dTextMesh>().color = labelColor;
            m_top.SetSprite(SPRITE_TOP);
            m_background.SetSprite(SPRITE_REPEATABLE);
            m_cancelButton.gameObject.SetActive(false);
            m_animator.SetBool(KEY_FB_VISIBLE, false);
        }

        void SetupSelect()
        {
            SetupBase();
            m_refreshButton.gameObject.SetActive(true);
            // Clearing the field and the last query makes the next typed text count as new in
            // OnInputDeselected.
            m_lastSearch = string.Empty;
            m_search.Text = string.Empty;
        }

        void SetupSearch()
        {
            SetupBase();
            // Replaces the label key SetupBase just set, so SetupBase has to run first.
            m_label.LocalizedKey = LocalizedKey.LABEL_SEARCH;
            m_refreshButton.gameObject.SetActive(false);
            m_cancelButton.gameObject.SetActive(true);
        }

        void RefillList(List<Player> profiles, int profileMode)
        {
            // Native screen height in pixels is the lower bound for the background heights
            // computed below.
            float screenHeight = GVCamera.instance.tkCamera.NativeResolution.y;
            float pixelRatio = GVCamera.instance.tkCamera.CameraSettings.orthographicPixelsPerMeter;

            ClearList();

            int itemsCount = 0;
            foreach (Player profile in profiles)
            {
                Transform item = Instantiate(m_friendlistItem, Vector3.zero, Quaternion.identity) as Transform;
                GameManager.instance.RegisterBehaviour(item.gameObject, true, true, true);

                GVProfileListItem itemBehaviour = item.GetComponent<GVProfileListItem>();
                // Rows without a GVProfileListItem are destroyed and not counted, so the remaining
                // rows stay evenly spaced.
                if (itemBehaviour != null)
                {
                    itemBehaviour.Player = profile;
                    itemBehaviour.ProfileSelectedAction += OnFriendSelectedAction;
                    itemBehaviour.ProfileRemovedAction += OnFriendRemovedAction;
                    itemBehaviour.ProfileAddedAction += OnFriendAddedAction;
                    itemBehaviour.Refresh();
                    m_items.Add(itemBehaviour);
                    item.transform.parent = m_profilesContainer.transform;
                    // Rows are 0.75 units apart starting at -1: the third row (itemsCount 2) sits
                    // at y = -2.5.
                    item.transform.localPosition = new Vector3(0, -1 - itemsCount * 0.75f, 0);
                    // Alternates the row style, with the first row treated as even.
                    itemBehaviour.IsEven = itemsCount % 2 == 0;
                    itemsCount++;
                }
                else
                {
                    Destroy(item.gameObject);
                }
            }
          
            // Scrollable length grows 0.75 per row from -3; for example, 8 rows give 3.
            m_scrollable.ContentLength = -3 + itemsCount * 0.75f;
            // Height in pixels is 400 plus 0.75 units per row converted by pixelRatio, and never
            // less than the screen height. With 100 pixels per unit and 10 rows it is 1150, raised
            // to the screen height if that is larger.
            m_background.dimensions = new Vector2(751, Mathf.Clamp(400 + itemsCount * 0.75f * pixelRatio, screenHeight, float.MaxValue));
            // Search and Facebook modes keep a fixed short search background, while any other mode
            // stretches it like the main background.
            if (profileMode == MODE_ADD || profileMode == MODE_ADD_FB)
            {
                m_searchBackground.dimensions = new Vector2(490, 50);
            }
            else
            {
                m_searchBackground.dimensions = new Vector2(490, Mathf.Clamp(400 + itemsCount*0.75f*pixelRatio, screenHeight, float.MaxValue));
            }
            // The tutorial shows only for an empty list in select mode, and the no-account marker
            // only for an empty list in add mode. Both follow m_mode, not profileMode.
            m_tuto.SetActive(m_items.Count <= 0 && m_mode.Equals(MODE_SELECT));
            m_empty.SetActive(m_items.Count <= 0 && m_mode.Equals(MODE_ADD));
        }

        void ClearList()
        {
            // Walks backwards so RemoveAt never shifts an entry not yet visited. Handlers are
            // detached before VDestroyBehaviour so the destroyed row keeps no link back to this
            // view.
            for (int i = m_items.Count - 1; i >= 0; i--)
            {
                GVProfileListItem item = m_items[i];
                m_items.RemoveAt(i);
                item.ProfileSelectedAction -= OnFriendSelectedAction;
                item.ProfileRemovedAction -= OnFriendRemovedAction;
                item.ProfileAddedAction -= OnFriendAddedAction;
                item.VDestroyBehaviour();
            }
        }

        bool CheckSearchLength()
        {
            // Two characters fail and three pass.
            if (m_search.Text.Length < 3)
            {
                OnSearchError(ERROR_TOO_SHORT);
                return false;
            }
            return true;
        }

        bool CheckSpecialChar()
        {
            // Backslash is tested first, so text holding both characters reports only the
            // backslash error.
            if (m_search.Text.Contains("\\"))
            {
                OnSearchError(ERROR_INVALID_CHAR_BACKSLASH);
                return false;
            }

            if (m_search.Text.Contains("\""))
            {
                OnSearchError(ERROR_INVALID_CHAR_DOUBLEQUOTE);
                return false;
            }
            return true;
        }

        #region EVENTS_CALLBACKS

        void OnInputDeselected()
        {
            // Deselecting with an unchanged query or with fewer than three characters sends
            // nothing, so this path never raises the length error.
            if (m_search.Text != m_lastSearch && m_search.Text.Length >= 3)
            {
                ACT_Search();
            }
        }

        void OnSearchError(string errorKey)
        {
            if (SearchError != null)
            {
                SearchError(errorKey);
            }
        }

        void OnCurrentPlayerChanged(Player player)
        {
            // Outside Facebook mode the view returns to the friends list and then rebuilds it from
            // the friends of the player passed in. In Facebook mode it hands control to
            // FacebookAction subscribers instead.
            if (Mode != MODE_ADD_FB)
            {
                Mode = MODE_SELECT;
                RefillList(player.m_friends, MODE_ADD);
            }
            else
            {
                FacebookAction();
            }
        }

        #endregion

        #region GVVIEW_CALLBACKS

        /// <summary>
        /// The row callbacks here pass the row's id straight to the matching public event, but only
        /// when it has subscribers.
        /// </summary>
        void OnFriendSelectedAction(long id)
        {
            if (FriendSelectedAction != null)
            {
                FriendSelectedAction(id);
            }
        }

        void OnFriendRemovedAction(long id)
        {
            if (FriendRemovedAction != null)
            {
                FriendRemovedAction(id);
            }
        }

        void OnFriendAddedAction(long accountId)
        {
            if (AddFriendAction != null)
            {
                AddFriendAction(accountId);
            }
        }

        #endregion

        #region ACTIONS

        void ACT_RefreshFriends()
        {
            if (RefreshAction != null)
            {
                RefreshAction();
            }
        }

        void ACT_Search()
        {
            // An empty field acts like cancel and returns to the friends list.
            if (!m_search.Text.Equals(string.Empty))
            {
                // && short-circuits, so a too-short query reports only the length error and skips
                // the character checks.
                if (CheckSearchLength() && CheckSpecialChar())
                {
                    if (SearchAction != null)
                    {
                        // m_lastSearch changes only when a subscriber actually receives the query.
                        m_lastSearch = m_search.Text;
                        SearchAction(m_search.Text);
                    }
                }
            }
            else
            {
                Mode = MODE_SELECT;
            }
        }

        void ACT_All()
        {
            Mode = MODE_SELECT;
        }

        void ACT_FacebookFriends()
        {
            if (FacebookAction != null)
            {
                FacebookAction();
            }
        }

        void ACT_InviteFriends()
        {
            if (InviteFriendAction != null)
            {
                InviteFriendAction();
            }
        }

        void ACT_Back()
        {
            if (BackAction != null)
            {
                BackAction();
            }
        }

        void ACT_Random()
        {
            if (RandomAction != null)
            {
                RandomAction();
            }
        }

        void ACT_Cancel()
        {
            // Returns to the friends list and forgets the last query.
            Mode = MODE_SELECT;
            m_lastSearch = string.Empty;
        }

        #endregion
    }
}
