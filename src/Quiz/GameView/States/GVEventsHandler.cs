/*
 * Connects the quiz's screens and popups to the game logic in both directions. User actions raised
 * by views and popups become calls on the command interface, and game-logic events are turned into
 * view switches, popup display, header updates and audio. The versus header, the current
 * mini-challenge, pending achievements and a deferred-refresh flag are shared across many
 * handlers, so the order of events matters: for example, the header created on playlist selection
 * or turn start is later used by round, question and leave handlers. References must be gathered
 * before either subscription method runs.
 */
using UnityEngine;
using System.Collections.Generic;
using SOLLETRO.Utils;
using Lib.Utils.Timer;
using Quiz.GameLogic.States;
using Quiz.GameView.Views;
using Quiz.GameView.Audio;
using Quiz.GameView.Common;
using Quiz.GameView.Themes;
using Quiz.GameView.Components;
using Quiz.GameView.Challenges;
using GVViewKeys = Quiz.GameView.Views.View;
using GVPopupKeys = Quiz.GameView.Views.Popups;

namespace Quiz.GameView.States
{
	/// <summary>
	/// Engine-driven controller: its V-prefixed overrides are called by the base events handler,
	/// and the subscription methods wire every view, popup and game-logic event to the handlers
	/// below.
	/// </summary>
	public class GVEventsHandler : SOLLETRO.EventsHandler
	{

    #region CONSTANTS
    /// <summary>
    /// Seconds to wait after requesting the loading popup before starting a round or challenge
    /// load, so the load call runs 0.15 s after the popup is asked for.
    /// </summary>
    public const float POPUP_DELAY = 0.15f;

    /// <summary>
    /// Localization keys handed to the message and loading popups; the popup resolves the text, so
    /// these must exist in the localization tables.
    /// </summary>
    private class LocalizedKeys
    {
      public const string UNINSTALL_CONFIRM = "playlist.remove";
      public const string PLAYLIST_LOCKED = "playlist.locked";
      public const string PLAYLIST_LOCKED_DISCO = "playlist.locked.disconnected";
      public const string CONCEDE_CONFIRM = "global.message.confirm.concede";
      public const string FRIEND_REMOVE_CONFIRM = "friend.selection.remove.confirm";
      public const string ERASE_ACCOUNT = "account.edit.erase.confirm";
      public const string LOAD_ROUND = "load_round";
      public const string FORGOT_PASSWORD = "menu.forgotpassword.message";
      public const string FORGOT_PASSWORD_CONFIRM = "menu.forgotpassword.confirm";
      public const string RATE_APP = "menu.rate.message";
      public const string QUIT_CONFIRM = "menu.quit.message";
      public const string REMOVE_FRIEND = "view.friendselection.remove.message";
      public const string ERROR_EMAIL = "form.error.invalidemail";
      public const string ERROR_EMPTY = "form.error.empty";
      public const string UPDATE = "global.message.error.12";

    }
    #endregion


    #region REFERENCES
    /// <summary>
    /// Command side of the game logic; every user action that changes game state goes through it.
    /// </summary>
    private IGLCommands GLCommands;
		/// <summary>
		/// Event side of the game logic; its events are subscribed in VSubscribeToExternal.
		/// </summary>
		private IGLEvents GLEvents;
		
    // ***** VIEWS
    private GVViewMenuLoggedIn m_viewMenuLoggedIn;
		private GVViewMenuLoggedOut m_viewMenuLoggedOut;
    private GVViewMore m_viewMore;
    private GVViewInformation m_viewInformation;
    private GVViewFriendSelection m_viewFriendSelection;
    private GVViewPlaylistSelection m_viewPlaylistSelection;
    private GVViewPlaylistPack m_viewPlaylistPack;
    private GVViewChallengeTurnStart m_viewChallengeTurnStart;
    private GVViewChallengePlay m_viewChallengePlay;
    private GVViewChallengeTurnEnd m_viewChallengeTurnEnd;
    private GVViewChallengeLose m_viewChallengeLose;
    private GVViewChallengeVictory m_viewChallengeVictory;
    private GVViewChallengeDraw m_viewChallengeDraw;
    private GVViewAccountNew m_viewAccountNew;
    private GVViewAccountEdit m_viewAccountEdit;
    private GVViewAccountNewFB m_viewAccountNewFB;
    private GVViewAchievements m_viewAchievements;
    private GVViewLeaderboard m_viewLeaderboard;
    private GVViewChallengeTaunt m_viewChallengeTaunt;

    // ***** POPUPS
    private GVIntro m_intro;
    /// <summary>
    /// The popups below are looked up by child path in VGetReferences, so renaming objects in the
    /// hierarchy breaks those lookups.
    /// </summary>
    private GVPopupDownload m_popupDownload;
    private GVPopupMessage m_popupMessage;
    private GVPopupLoading m_popupLoading;
    private GVPopupMiniChallengeStart m_popupChallengeStart;
    private GVPopupMiniChallengeTap m_popupChallengeTap;
    private GVPopupMiniChallengeYell m_popupChallengeYell;
    private GVPopupMiniChallengeShake m_popupChallengeShake;
    private GVPopupMiniChallengeSwipe m_popupChallengeSwipe;
    /// <summary>
    /// Popup of the mini-challenge currently on screen; set by QuestionChanged, read by
    /// MiniScoreChanged and cleared by QuestionAnswered once its score is shown.
    /// </summary>
    private GVPopupMiniChallengeAbstract m_currentMiniChallenge;
    private GVPopupAchievements m_popupAchievements;
    private GVPopupTutorial m_popupTutorial;

    // ***** OTHERS
    private GVPopupGrantAccess m_popupGrantAccess;
    /// <summary>
    /// Versus header currently shown (solo or multiplayer variant), or null outside a challenge.
    /// Several handlers cast it to the multiplayer type, so it must hold that type whenever they
    /// run.
    /// </summary>
    private GVVersusHeaderAbstract m_currentVSHeader;
    private GVAudio m_audio;

    /// <summary>
    /// Set when a notification arrives while the logged-in menu is not on screen; consumed when
    /// that menu becomes the current view, or cleared on logout.
    /// </summary>
    private bool m_needARefresh;

    /// <summary>
    /// Both flags must be true before queued achievements may be shown (see IsReady).
    /// </summary>
    private bool m_challengesRetrieved;
    private bool m_introEnded;

    /// <summary>
    /// Achievements unlocked but not yet displayed; a newer unlock list replaces an older one that
    /// was never shown, and it is set back to null once displayed.
    /// </summary>
    private List<Achievement> m_awaitingAchievements;

    /// <summary>
    /// Realtime timestamp of the last application pause, used to measure how long the app stayed in
    /// the background.
    /// </summary>
    private float m_lastPause;

    #endregion

    public GVEventsHandler() { }

    #region UTIL_METHODS
    /// <summary>
    /// True once the challenge list has arrived and the intro animation has finished;
    /// ShowNewAchievements waits for both so the achievement popup does not appear over the intro
    /// or before the menu has data.
    /// </summary>
    private bool IsReady { 
      get {
        return this.m_challengesRetrieved && this.m_introEnded;
      } 
    }
    #endregion


    #region UNITY_IMPLEMENTATION
    /// <summary>
    /// Registers for view changes and resets the readiness and refresh flags, so the first
    /// achievement popup waits for a fresh intro end and challenge list.
    /// </summary>
    internal override void VAwake()
		{
			base.VAwake ();
      GVViewsManager.instance.ViewChanged += new ViewChangedHandler(this.OnViewChanged);

      this.m_needARefresh = false;

      this.m_challengesRetrieved = false;
      this.m_introEnded = false;
		}
		
		/// <summary>
		/// Places the intro at the world origin, then Translate moves it 2 units along Vector3.back
		/// (in its own local space by default), putting it in front of the other views along the
		/// depth axis.
		/// </summary>
		internal override void VStart()
		{
      base.VStart();
      this.m_intro.transform.position = Vector3.zero;
      this.m_intro.transform.Translate(Vector3.back * 2);
		}
		
		/// <summary>
		/// Game-logic handlers and views are found anywhere in the scene by type, while popups are
		/// located by fixed child paths under this object and the audio component sits on this same
		/// object.
		/// </summary>
		protected override void VGetReferences()
		{
			GLCommands = GameObjectUtils.FindObjectOfType<GLCommandsHandler>();
			GLEvents = GameObjectUtils.FindObjectOfType<GLEventsHandler>();

      this.m_viewMenuLoggedIn = GameObjectUtils.FindObjectOfType<GVViewMenuLoggedIn>();
      this.m_viewMenuLoggedOut = GameObjectUtils.FindObjectOfType<GVViewMenuLoggedOut>();
      this.m_viewMore = GameObjectUtils.FindObjectOfType<GVViewMore>();
      this.m_viewInformation = GameObjectUtils.FindObjectOfType<GVViewInformation>();
      this.m_viewFriendSelection = GameObjectUtils.FindObjectOfType<GVViewFriendSelection>();
      this.m_viewPlaylistSelection = GameObjectUtils.FindObjectOfType<GVViewPlaylistSelection>();
      this.m_viewPlaylistPack = GameObjectUtils.FindObjectOfType<GVViewPlaylistPack>();
      this.m_viewChallengeTurnStart = GameObjectUtils.FindObjectOfType<GVViewChallengeTurnStart>();
      this.m_viewChallengePlay = GameObjectUtils.FindObjectOfType<GVViewChallengePlay>();
      this.m_viewChallengeTurnEnd = GameObjectUtils.FindObjectOfType<GVViewChallengeTurnEnd>();
      this.m_viewChallengeLose = GameObjectUtils.FindObjectOfType<GVViewChallengeLose>();
      this.m_viewChallengeVictory = GameObjectUtils.FindObjectOfType<GVViewChallengeVictory>();
      this.m_viewChallengeDraw = GameObjectUtils.FindObjectOfType<GVViewChallengeDraw>();
      this.m_viewAccountNew = GameObjectUtils.FindObjectOfType<GVViewAccountNew>();
      this.m_viewAccountEdit = GameObjectUtils.FindObjectOfType<GVViewAccountEdit>();
      this.m_viewAccountNewFB = GameObjectUtils.FindObjectOfType<GVViewAccountNewFB>();
      this.m_viewAchievements = GameObjectUtils.FindObjectOfType<GVViewAchievements>();
      this.m_viewLeaderboard = GameObjectUtils.FindObjectOfType<GVViewLeaderboard>();
      this.m_viewChallengeTaunt = GameObjectUtils.FindObjectOfType<GVViewChallengeTaunt>();

      this.m_intro = GameObjectUtils.GetComponent<GVIntro>(this.transform.Find("Views/Intro").gameObject);
      this.m_popupDownload = GameObjectUtils.GetComponent<GVPopupDownload>(this.transform.Find("Views/Popup/DOWNLOAD").gameObject);
      this.m_popupMessage = GameObjectUtils.GetComponent<GVPopupMessage>(this.transform.Find("Views/Popup/MESSAGE").gameObject);
      this.m_popupLoading = GameObjectUtils.GetComponent<GVPopupLoading>(this.transform.Find("Views/Popup/LOADING").gameObject);

      this.m_popupChallengeStart = GameObjectUtils.GetComponent<GVPopupMiniChallengeStart>(this.transform.Find("Views/Popup/MINIGAME_START").gameObject);
      this.m_popupChallengeTap = GameObjectUtils.GetComponent<GVPopupMiniChallengeTap>(this.transform.Find("Views/Popup/MINIGAME_TAP").gameObject);
      this.m_popupChallengeYell = GameObjectUtils.GetComponent<GVPopupMiniChallengeYell>(this.transform.Find("Views/Popup/MINIGAME_SHOUT").gameObject);
      this.m_popupChallengeShake = GameObjectUtils.GetComponent<GVPopupMiniChallengeShake>(this.transform.Find("Views/Popup/MINIGAME_SHAKE").gameObject);
      this.m_popupChallengeSwipe = GameObjectUtils.GetComponent<GVPopupMiniChallengeSwipe>(this.transform.Find("Views/Popup/MINIGAME_SWIPE").gameObject);
      this.m_popupAchievements = GameObjectUtils.GetComponent<GVPopupAchievements>(this.transform.Find("Views/Popup/ACHIEVEMENT").gameObject);
      this.m_popupTutorial = GameObjectUtils.GetComponent<GVPopupTutorial>(this.transform.Find("Views/Popup/TUTORIAL").gameObject);

      this.m_popupGrantAccess = GameObjectUtils.GetComponent<GVPopupGrantAccess>(this.transform.Find("Views/Popup/GRANT_ACCESS").gameObject);

      this.m_audio = GameObjectUtils.GetComponent<GVAudio>(this.gameObject);
		}

    /// <summary>
    /// Polls the escape key each frame; on Android this is the hardware back button.
    /// </summary>
    internal override void VUpdate()
    {
      base.VUpdate();
      if(Input.GetKeyDown("escape")){
        this.HandleBackButton();
      }
    }

    /// <summary>
    /// Maps the back button to the navigation step for the current view. A second back press while
    /// the quit confirmation is open exits the app straight away.
    /// </summary>
    private void HandleBackButton(){
      //Quit handling
      if(
        GVPopupsManager.instance.ActivePopup == GVPopupKeys.MESSAGE &&
        this.m_popupMessage.WaitingAction == ConfirmActions.QUIT
      ){
          GLCommands.Exit();
      }

      // Any open popup or a view transition in progress swallows the back press, so navigation
      // never changes under a popup or during an animation.
      if(!GVPopupsManager.instance.ActivePopup.Equals(string.Empty) || GVViewsManager.instance.Switching)
        return;

      switch(GVViewsManager.instance.CurrentViewKey)
      {
        // On either main menu, back asks for quit confirmation; confirming it reaches
        // OnPopupConfirmAction with QUIT.
        case GVViewKeys.MENU_LOGGED_OUT:
        case GVViewKeys.MENU_LOGGED_IN:
          this.m_popupMessage.Mode = GVPopupMessage.MODE_CONFIRM;
          this.m_popupMessage.WaitingAction = ConfirmActions.QUIT;
          this.m_popupMessage.SetMessage(LocalizedKeys.QUIT_CONFIRM, MessType.SUCCESS);
          GVPopupsManager.instance.ShowPopup(GVPopupKeys.MESSAGE);
          break;
        case GVViewKeys.INFORMATION:
        case GVViewKeys.ACCOUNT_EDIT:
          GVViewsManager.instance.SwitchToView(GVViewKeys.MORE);
          break;
        case GVViewKeys.ACCOUNT_NEW:
        case GVViewKeys.ACCOUNT_NEW_FB:
        case GVViewKeys.LEADERBOARD:
        case GVViewKeys.CHALLENGE_SOLO_END:
        case GVViewKeys.MORE:
          GVViewsManager.instance.SwitchToMenu();
          break;
        // Playlist pack must restore the hidden versus header, so it shares the helper used by the
        // pack's own back button.
        case GVViewKeys.PLAYLIST_PACK:
          BackFromPlaylistPack();
          break;
        case GVViewKeys.CHALLENGE_TAUNT:
        case GVViewKeys.ACHIEVEMENTS:
        case GVViewKeys.CONDITIONS:
          GVViewsManager.instance.Back();
          break;
        // Result and turn-start views leave the challenge through the game logic; the view switch
        // happens in the ChallengeLeft handler.
        case GVViewKeys.CHALLENGE_VICTORY:
        case GVViewKeys.CHALLENGE_DRAW:
        case GVViewKeys.CHALLENGE_LOSE:
        case GVViewKeys.CHALLENGE_TURN_START:
            GLCommands.LeaveChallenge();
          break;
        case GVViewKeys.PLAYLIST_SELECTION:
          // In multiplayer, back drops the header and returns to friend selection so another
          // opponent can be chosen; in solo there is no earlier step, so the challenge is aborted.
          if(GVStatesManager.instance.CurrentChallenge.m_gameMode == ChallengeMode.MULTIPLAYER){
            GVComponentsManager.instance.HideComponent(this.m_currentVSHeader.m_key);
            this.m_currentVSHeader = null;
            GVViewsManager.instance.SwitchToView(GVViewKeys.FRIEND_SELECTION);
          }
          else
            GLCommands.AbortChallenge();
          break;
        case GVViewKeys.FRIEND_SELECTION:
          GLCommands.AbortChallenge();
          break;
      }
    }

    #endregion


    #region EVENTS_SUBSCRIPTION
    /// <summary>
    /// Wires events raised by views and popups to commands or local UI reactions; it relies on
    /// every reference gathered in VGetReferences being non-null.
    /// </summary>
    protected override void VSubscribeToInternal()
		{

      this.m_viewMenuLoggedOut.LoginAction += new LoginActionHandler(this.GLCommands.Login);
      this.m_viewMenuLoggedOut.SoloAction += delegate() {
        this.GLCommands.InitializeAGame(ChallengeMode.SOLO);
      };
      this.m_viewMenuLoggedOut.FacebookLogin += new ActionPerformedHandler(this.GLCommands.FacebookLogin);
      // Opens the message popup in input mode; the typed email comes back through
      // OnPopupInputAction with the FORGOT action.
      this.m_viewMenuLoggedOut.ForgotAction += delegate(){
        this.m_popupMessage.SetMessage(LocalizedKeys.FORGOT_PASSWORD , MessType.SUCCESS);
        this.m_popupMessage.Mode = GVPopupMessage.MODE_INPUT;
        this.m_popupMessage.WaitingAction = ConfirmActions.FORGOT;
        GVPopupsManager.instance.ShowPopup(GVPopupKeys.MESSAGE);
      };

      this.m_viewMenuLoggedIn.SoloAction += delegate() {
        this.GLCommands.InitializeAGame(ChallengeMode.SOLO);
      };
      this.m_viewMenuLoggedIn.ChallengeAction += delegate() {
        this.GLCommands.InitializeAGame(ChallengeMode.MULTIPLAYER);
      };
      this.m_viewMenuLoggedIn.RefreshChallengesAction += new ActionPerformedHandler(this.GLCommands.RefreshChallenges);
      // Only ended challenges or challenges where it is the player's turn can be opened; taps on
      // others are ignored.
      this.m_viewMenuLoggedIn.EnterChallengeAction += delegate(Challenge challenge){
        if(challenge.m_ended || challenge.IsMyTurn())
            this.GLCommands.EnterChallenge(challenge);
      };
      this.m_viewMenuLoggedIn.PokeAction += new ChallengeHandler(this.GLCommands.Poke);

      this.m_viewMore.DisconnectedAction += new ActionPerformedHandler(this.GLCommands.Logout);

      // Returns to the main menu first, then opens the tutorial popup over it.
      this.m_viewInformation.TutorialAction += delegate(object sender, System.EventArgs e){
          GVViewsManager.instance.SwitchToMenu();
          GVPopupsManager.instance.ShowPopup(GVPopupKeys.TUTORIAL);
      };

      // A playlist-specific leaderboard is requested when the event carries a playlist; otherwise
      // the leaderboard type is used.
      this.m_viewLeaderboard.LeaderboardChanged += delegate(object sender, LeaderboardChangedEventArgs args){
        if(args.Playlist != null){
          this.GLCommands.GetLeaderboard(args.Playlist);
        }
        else{
          this.GLCommands.GetLeaderboard(args.Type);
        }
      };

      this.m_viewPlaylistPack.BackAction += delegate(object sender, System.EventArgs e) {
        BackFromPlaylistPack();
      };
      this.m_viewPlaylistPack.RefreshAction += delegate() {
        this.GLCommands.RefreshPlaylists(false);
      };
      this.m_viewPlaylistPack.PlaylistInstallAction += new PlaylistActionHandler(this.GLCommands.InstallPlaylist);
      // Uninstall needs confirmation: the playlist code is stored as the "code" argument, which
      // OnPopupConfirmAction reads back for RemovePlaylist.
      this.m_viewPlaylistPack.PlaylistUninstallAction += delegate(string code){
        this.m_popupMessage.Mode = GVPopupMessage.MODE_CONFIRM;
        this.m_popupMessage.AddArg("code", code);
        this.m_popupMessage.WaitingAction = ConfirmActions.UNINSTALL;
        this.m_popupMessage.SetMessage(LocalizedKeys.UNINSTALL_CONFIRM, 1, 2);
        GVPopupsManager.instance.ShowPopup(GVPopupKeys.MESSAGE);
      };
      this.m_viewPlaylistPack.PlaylistInfoAction += delegate(string code) {
        // Logged-out players get a different locked-playlist message from logged-in ones.
        string locKey = !GVStatesManager.instance.IsLoggedIn ?
            LocalizedKeys.PLAYLIST_LOCKED_DISCO :
            LocalizedKeys.PLAYLIST_LOCKED;
        this.m_popupMessage.Mode = GVPopupMessage.MODE_MESSAGE;
        this.m_popupMessage.SetMessage(locKey, MessType.ERROR);
        GVPopupsManager.instance.ShowPopup(GVPopupKeys.MESSAGE);
      };
        

      this.m_viewFriendSelection.BackAction += new ActionPerformedHandler(this.GLCommands.AbortChallenge);
      this.m_viewFriendSelection.SearchError += delegate (string errorLocalizedKey) {
        this.m_popupMessage.Mode = GVPopupMessage.MODE_MESSAGE;
        this.m_popupMessage.SetMessage(errorLocalizedKey, MessType.ERROR);
        GVPopupsManager.instance.ShowPopup(GVPopupKeys.MESSAGE);
      };
      this.m_viewFriendSelection.FriendSelectedAction += delegate(long friendId) {
        this.GLCommands.SelectFriend(friendId);
      };
      this.m_viewFriendSelection.RandomAction += delegate(){
        this.GLCommands.SelectARandomGuy();
      };
      // The friend id is carried through the popup as a string under "id" and parsed back to long
      // when confirmed.
      this.m_viewFriendSelection.FriendRemovedAction += delegate(long friendId){
        this.m_popupMessage.Mode = GVPopupMessage.MODE_CONFIRM;
        this.m_popupMessage.WaitingAction = ConfirmActions.REMOVE_FRIEND;
        this.m_popupMessage.SetMessage(LocalizedKeys.FRIEND_REMOVE_CONFIRM, MessType.SUCCESS);
        this.m_popupMessage.AddArg("id", friendId.ToString());
        GVPopupsManager.instance.ShowPopup(GVPopupKeys.MESSAGE);
      };
      this.m_viewFriendSelection.AddFriendAction += new AddFriendActionHandler(this.GLCommands.AddFriend);
      this.m_viewFriendSelection.SearchAction += delegate(string keyword){
        this.GLCommands.SearchAccount(keyword);
      };
      this.m_viewFriendSelection.RefreshAction += delegate(){
          this.GLCommands.RefreshFriends();
      };
      this.m_viewFriendSelection.FacebookAction += delegate(){
        this.GLCommands.SearchFacebookAccounts();
      };
      this.m_viewFriendSelection.InviteFriendAction += delegate(){
        this.GLCommands.InviteFacebookFriends();
      };

      this.m_viewPlaylistSelection.PlaylistSelectedAction += delegate(string id) {
        GLCommands.SelectPlaylist(id);
      };
      this.m_viewPlaylistSelection.PlaylistInstalledAction += delegate(string code) {
        GLCommands.InstallPlaylist(code);
      };
      // Same branching as the back button on this view, with an extra null check on the current
      // challenge before testing its mode.
      this.m_viewPlaylistSelection.BackAction += delegate(){
        if(GVStatesManager.instance.CurrentChallenge != null && GVStatesManager.instance.CurrentChallenge.IsMultiPlayer()){
          GVComponentsManager.instance.HideComponent(this.m_currentVSHeader.m_key);
          this.m_currentVSHeader = null;
          GVViewsManager.instance.SwitchToView(GVViewKeys.FRIEND_SELECTION);
        }
        else
          GLCommands.AbortChallenge();
      };
      // The versus header is hidden while the pack view is open; BackFromPlaylistPack shows it
      // again.
      this.m_viewPlaylistSelection.PlaylistsAction += delegate(object sender, System.EventArgs e){
        GVViewsManager.instance.SwitchToView(GVViewKeys.PLAYLIST_PACK);
        if(this.m_currentVSHeader != null)
          GVComponentsManager.instance.HideComponent(this.m_currentVSHeader.m_key);
      };

      this.m_viewChallengeTurnStart.StartAction += delegate(){
        this.StartChallenge();
      };
      // Conceding needs confirmation; the CONCEDE action plays a taunt and calls ConcedeChallenge
      // on confirm.
      this.m_viewChallengeTurnStart.ConcedeAction += delegate(){
        this.m_popupMessage.Mode = GVPopupMessage.MODE_CONFIRM;
        this.m_popupMessage.WaitingAction = ConfirmActions.CONCEDE;
        this.m_popupMessage.SetMessage(LocalizedKeys.CONCEDE_CONFIRM, MessType.SUCCESS);
        GVPopupsManager.instance.ShowPopup(GVPopupKeys.MESSAGE);
      };
      this.m_viewChallengeTurnStart.LeaveAction += delegate(){
        this.GLCommands.LeaveChallenge();
      };
      this.m_viewChallengeTurnStart.InstallAction += delegate(string code){
        this.GLCommands.InstallPlaylist(code);
      };
      this.m_viewChallengeTurnStart.InfoAction += delegate(string code){
        this.m_popupMessage.Mode = GVPopupMessage.MODE_MESSAGE;
        this.m_popupMessage.SetMessage(LocalizedKeys.PLAYLIST_LOCKED, MessType.ERROR);
        GVPopupsManager.instance.ShowPopup(GVPopupKeys.MESSAGE);
      };

      // A finished multiplayer challenge goes straight to the result view; otherwise the next
      // round is loaded behind the loading popup after POPUP_DELAY.
      this.m_viewChallengeTurnEnd.NextRoundAction += delegate(){
        Challenge challenge = GVStatesManager.instance.CurrentChallenge;

        if(challenge.m_ended && challenge.IsMultiPlayer()){
          ShowEnd();
        }
        else{
          this.m_popupLoading.Action = LocalizedKeys.LOAD_ROUND;
          GVPopupsManager.instance.ShowPopup(GVPopupKeys.LOADING);
          TimerUtil.instance.CreateDelay(GVEventsHandler.POPUP_DELAY, delegate(){
            GLCommands.LoadNextRound();
          });
        }
      };
      this.m_viewChallengeTurnEnd.ReleaseAction += delegate(){
        GLCommands.LeaveChallenge();
      };
      this.m_viewChallengeTurnEnd.BackAction += delegate(){
        GLCommands.LeaveChallenge();
      };
      this.m_viewChallengeTurnEnd.NextAction += delegate(){
        ShowEnd();
      };

      this.m_viewChallengePlay.QuestionAnswered += delegate(string answer) {
        this.GLCommands.AnswerQuestion(answer);
      };

      this.m_viewChallengeLose.LeaveAction += delegate(){
        this.GLCommands.LeaveChallenge();
      };
      // Replay is called on the views manager before Revenge is requested for the current
      // challenge; the draw and victory views below do the same.
      this.m_viewChallengeLose.RevengeAction += delegate(){
        GVViewsManager.instance.Replay();
        this.GLCommands.Revenge(GVStatesManager.instance.CurrentChallenge);
      };
      this.m_viewChallengeLose.FBShareAction += delegate(){
        this.GLCommands.FBShare();
      };
      this.m_viewChallengeLose.TwitterShareAction += delegate(){
        this.GLCommands.TwitterShare();
      };

      this.m_viewChallengeVictory.LeaveAction += delegate(){
        this.GLCommands.LeaveChallenge();
      };
      this.m_viewChallengeVictory.RevengeAction += delegate(){
        GVViewsManager.instance.Replay();
        this.GLCommands.Revenge(GVStatesManager.instance.CurrentChallenge);
      };
      this.m_viewChallengeVictory.FBShareAction += delegate(){
        this.GLCommands.FBShare();
      };
      this.m_viewChallengeVictory.TwitterShareAction += delegate(){
        this.GLCommands.TwitterShare();
      };

      this.m_viewChallengeDraw.LeaveAction += delegate(){
        this.GLCommands.LeaveChallenge();
      };
      this.m_viewChallengeDraw.RevengeAction += delegate(){
        GVViewsManager.instance.Replay();
        this.GLCommands.Revenge(GVStatesManager.instance.CurrentChallenge);
      };
      this.m_viewChallengeDraw.FBShareAction += delegate(){
        this.GLCommands.FBShare();
      };
      this.m_viewChallengeDraw.TwitterShareAction += delegate(){
        this.GLCommands.TwitterShare();
      };

      this.m_viewAccountNew.CreateAction += delegate(string login, string email, string password) {
        this.GLCommands.SaveAccount(login, email, password, true);
      };

      this.m_viewAccountNewFB.BackAction += delegate(){
        this.GLCommands.Logout();
      };
      // Facebook accounts are created with just a login; email and password are passed as empty
      // strings.
      this.m_viewAccountNewFB.CreateLoginAction += delegate(string login) {
        this.GLCommands.SaveAccount(login, string.Empty, string.Empty, true);
      };

      this.m_viewAccountEdit.EditAccountAction += delegate(string login, string email, string password, bool notifications) {
        this.GLCommands.SaveAccount(login, email, password, notifications);
      };
      this.m_viewAccountEdit.DisconnectedAction += delegate(){
        this.GLCommands.Logout();
      };
      this.m_viewAccountEdit.EraseAction += delegate(object sender, System.EventArgs e){
        this.m_popupMessage.Mode = GVPopupMessage.MODE_CONFIRM;
        this.m_popupMessage.WaitingAction = ConfirmActions.ERASE_ACCOUNT;
        this.m_popupMessage.SetMessage(LocalizedKeys.ERASE_ACCOUNT, MessType.SUCCESS);
        GVPopupsManager.instance.ShowPopup(GVPopupKeys.MESSAGE);
      };

      this.m_viewChallengeTaunt.SentTauntAction += new GVViewChallengeTaunt.SendTauntActionHandler(this.GLCommands.Taunt);

      // Marks the intro as done, tries to show any queued achievements, hides the intro and, the
      // first time the preference key is missing, shows the grant-access popup. The key is written
      // before the popup opens, so the popup appears once per stored preferences.
      this.m_intro.AnimationEnded += delegate(){
        this.m_introEnded = true;
        this.ShowNewAchievements();

        this.m_intro.gameObject.SetActive(false);

        if(!PlayerPrefs.HasKey(GlobalParams.ACCESS_GRANTED_PREFSKEY)){
          PlayerPrefs.SetInt(GlobalParams.ACCESS_GRANTED_PREFSKEY, 1);
          GVPopupsManager.instance.ShowPopup(GVPopupKeys.GRANT_ACCESS);
        }
      };

      this.m_popupDownload.DownloadCancelled += new ActionPerformedHandler(this.GLCommands.CancelDownload);

      // Both message-popup callbacks dispatch on the WaitingAction set by whichever handler opened
      // the popup.
      this.m_popupMessage.ConfirmAction += new GVPopupMessage.ConfirmActionHandler(OnPopupConfirmAction);
      this.m_popupMessage.ValidateInputAction += new GVPopupMessage.ValidateInputActionHandler(OnPopupInputAction);
      // Each mini-challenge popup forwards its gesture to the matching command; the resulting
      // score comes back through MiniScoreChanged.
      this.m_popupChallengeTap.TapAction += new ActionPerformedHandler(this.GLCommands.MiniTap);
      this.m_popupChallengeYell.YellAction += new GVPopupMiniChallengeYell.YellActionHandler(this.GLCommands.MiniYell);
      this.m_popupChallengeShake.ShakeAction += new GVPopupMiniChallengeShake.ShakeActionHandler(this.GLCommands.MiniShake);
      this.m_popupChallengeSwipe.SwipeAction += new GVPopupMiniChallengeSwipe.SwipeActionhandler(this.GLCommands.MiniSwipe);

      // Reaching tutorial step 3 starts initializing a multiplayer game.
      this.m_popupTutorial.StepChanged += delegate(object sender, StepChangedEventArgs e){
        if(e.Step == 3){
          this.GLCommands.InitializeAGame(ChallengeMode.MULTIPLAYER);
        }
      };


      // Hides the grant-access popup before asking the game logic to turn on Bluetooth.
      this.m_popupGrantAccess.Confirmed += delegate(object sender, System.EventArgs e) {
        GVPopupsManager.instance.HideActivePopup();
        this.GLCommands.AndroidActiveBluetooth();
      };

      this.SubscribeToForms();
    }


		/// <summary>
		/// Wires game-logic events to view changes, popups and audio. Many handlers expect the
		/// current challenge and versus header to have been set by earlier events in the challenge
		/// flow.
		/// </summary>
		protected override void VSubscribeToExternal()
		{
      GLEvents.GameInitialized += delegate() {
        GVPopupsManager.instance.HideActivePopup();
      };

      // Receiving the list marks half of the readiness condition, so queued achievements may now
      // be shown if the intro has also ended.
      GLEvents.ChallengesListChanged += delegate(List<Challenge> challenges) {
        this.m_challengesRetrieved = true;

        this.ShowNewAchievements();

        GVStatesManager.instance.CurrentChallengesList = challenges;
      };

      GLEvents.ProfileChanged += delegate(Player profile){
        GVStatesManager.instance.CurrentPlayer = profile;
      };

      // The flag picks between the Facebook friends mode and the plain search mode of the friend
      // selection view before the found profiles are assigned.
      GLEvents.AccountsFound +=  delegate(List<Player> players, bool facebookFriends) {
        this.m_viewFriendSelection.Mode = facebookFriends ? GVViewFriendSelection.MODE_ADD_FB : GVViewFriendSelection.MODE_ADD;
        this.m_viewFriendSelection.ProfilesFound = players;
      };

      // After a friend is added the view returns to plain add mode, unless it is showing Facebook
      // friends.
      GLEvents.FriendAdded += delegate(Player profile) {
        if(this.m_viewFriendSelection.Mode != GVViewFriendSelection.MODE_ADD_FB) {
          this.m_viewFriendSelection.Mode = GVViewFriendSelection.MODE_ADD;
        }
      };

      // A newly created account gets the tutorial popup one second after the menu switch.
      GLEvents.Authenticated += delegate(object sender, AuthenticatedEventArgs args) {
        GVViewsManager.instance.SwitchToMenu();

        if(args.IsNew){
          TimerUtil.instance.CreateDelay(1, delegate(){
            GVPopupsManager.instance.ShowPopup(GVPopupKeys.TUTORIAL);
          });
        }
      };

      // A pending refresh is dropped on logout since there is no logged-in menu to refresh.
      GLEvents.Unauthenticated += delegate() {
        this.m_needARefresh = false;
        GVViewsManager.instance.SwitchToMenu();
      };

      GLEvents.FacebookAccountCreationStarted += delegate(){
        GVViewsManager.instance.SwitchToView(GVViewKeys.ACCOUNT_NEW_FB);
      };

      GLEvents.PasswordRecovered += delegate() {
        this.m_popupMessage.SetMessage(LocalizedKeys.FORGOT_PASSWORD_CONFIRM , MessType.SUCCESS);
        this.m_popupMessage.Mode = GVPopupMessage.MODE_MESSAGE;
        GVPopupsManager.instance.ShowPopup(GVPopupKeys.MESSAGE);
      };

      // Refreshes now if the logged-in menu is visible, otherwise defers it (see CheckRefresh).
      GLEvents.NotificationReceived += delegate() {
        this.CheckRefresh();
      };

		  GLEvents.PlaylistsChanged += delegate(List<Playlist> playlists){
		    GVStatesManager.instance.CurrentPlaylists = playlists;
		  };
		  // The progress is reset to 0 after the popup is shown so a previous download's value is
		  // not reused; hard playlists also play a taunt.
		  GLEvents.PlaylistDownloadStarted += delegate(Playlist playlist){
		    this.m_popupDownload.Playlist = playlist;
		    GVPopupsManager.instance.ShowPopup(GVPopupKeys.DOWNLOAD);
		    this.m_popupDownload.Progress = 0f;
		    if(playlist.IsHard)
		      this.m_audio.PlayTaunt(GVAudio.TAUNT_HARD);
		  };
		  GLEvents.PlaylistDownloadTicked += delegate(float progress){
		    this.m_popupDownload.Progress = progress;
		  };
		  GLEvents.PlaylistDownloadStateChanged += delegate(int state){
		    this.m_popupDownload.State = state;
		  };
		  // When the download was started from the turn-start view, that view receives the
		  // playlist before the download popup is hidden.
		  GLEvents.PlaylistDownloadEnded += delegate(Playlist playlist){
        if(GVViewsManager.instance.CurrentViewKey.Equals(GVViewKeys.CHALLENGE_TURN_START)){
          this.m_viewChallengeTurnStart.DownloadedPlaylist = playlist;
        }
		    GVPopupsManager.instance.HideActivePopup();
		  };
      GLEvents.PlaylistDownloadCancelled += delegate() {
        GVPopupsManager.instance.HideActivePopup();
      };
		  // The theme switch to standard is immediate for solo and delayed 0.5 s for multiplayer.
		  // Multiplayer then goes to friend selection, solo straight to playlist selection.
		  GLEvents.ChallengeInitialized +=delegate(Challenge challenge) {
        float themeDelay = challenge.m_gameMode.Equals(ChallengeMode.SOLO) ? 0f : 0.5f;
		    GVStatesManager.instance.CurrentChallenge = challenge;
		    TimerUtil.instance.CreateDelay(themeDelay, delegate(){
		      GVThemeManager.instance.CurrentTheme = Theme.STD;
		    });
        this.m_audio.PlayTaunt(challenge.m_gameMode.Equals(ChallengeMode.SOLO)? GVAudio.TAUNT_SOLO : GVAudio.TAUNT_MULTI);
		    switch(challenge.m_gameMode){
		      case ChallengeMode.MULTIPLAYER:
            GVViewsManager.instance.SwitchToView(GVViewKeys.FRIEND_SELECTION);
		        break;
		      case ChallengeMode.SOLO:
            ShowPlaylistSelection();
		        break;
		    }
		  };
		  // Clears the header and the current challenge before returning to the menu.
		  GLEvents.ChallengeAborted += delegate(Challenge challenge){
        if(this.m_currentVSHeader != null)
          GVComponentsManager.instance.HideComponent(this.m_currentVSHeader.m_key);
        this.m_currentVSHeader = null;
        GVStatesManager.instance.CurrentChallenge = null;

        GVViewsManager.instance.SwitchToMenu();
		  };
		  // Multiplayer shows the turn-start flow; solo relies on the header created in
		  // ShowPlaylistSelection and starts loading at once.
		  GLEvents.ChallengeReady += delegate(Challenge challenge){
		    GVStatesManager.instance.CurrentChallenge = challenge;
		    if(challenge.IsMultiPlayer()){
          ShowTurnStart();
		    }
        else{
          this.m_currentVSHeader.PlaylistSelection = false;
          StartChallenge();
		    }
		  };
      GLEvents.ChallengeStarted += delegate(Challenge challenge) {
        GVStatesManager.instance.CurrentChallenge = challenge;
      };
      // Entering a challenge opens its result screen: the multiplayer header is shown with the
      // outcome, and the draw check comes before the win check when picking the view.
      GLEvents.ChallengeEntered += delegate(Challenge challenge) {
        GVThemeManager.instance.CurrentTheme = challenge.m_playlist.m_theme;
        GVStatesManager.instance.CurrentChallenge = challenge;

        this.m_currentVSHeader = GVComponentsManager.instance.ShowComponent(ComponentId.VERSUS_HEADER_MULTI) as GVVersusHeaderMulti;
        (this.m_currentVSHeader as GVVersusHeaderMulti).End(challenge.IsADraw(), challenge.DidIWin());

        GVViewsManager.instance.SwitchToView(challenge.IsADraw() ? GVViewKeys.CHALLENGE_DRAW : (challenge.DidIWin() ? GVViewKeys.CHALLENGE_VICTORY : GVViewKeys.CHALLENGE_LOSE));
      };

      GLEvents.OpponentSelected += delegate(Player opponent){
        ShowPlaylistSelection();
      };
		  GLEvents.ChallengeEnded += delegate(Challenge challenge){
        GVStatesManager.instance.CurrentChallenge = challenge;
		  };
      // Counts challenges flagged m_fromFactory in the "created" preference. The rate prompt fires
      // only when the count becomes exactly 5: the fourth such challenge stores 4, the fifth
      // stores 5 and prompts, the sixth stores 6 and does not.
      GLEvents.ChallengeLeft += delegate(Challenge challenge) {
        Challenge currentChallenge = GVStatesManager.instance.CurrentChallenge;

        int numCreated = 0;

        if(PlayerPrefs.HasKey("created"))
          numCreated = PlayerPrefs.GetInt("created");

        if(currentChallenge.m_fromFactory){
          numCreated++;
          PlayerPrefs.SetInt("created", numCreated);

          if(numCreated.Equals(5)){
            this.m_popupMessage.Mode = GVPopupMessage.MODE_CONFIRM;
            this.m_popupMessage.WaitingAction = ConfirmActions.RATE_APP;
            this.m_popupMessage.SetMessage(LocalizedKeys.RATE_APP, MessType.SUCCESS);
            GVPopupsManager.instance.ShowPopup(GVPopupKeys.MESSAGE);
          }
        }

        // The header is dropped and the menu shown before the current challenge is cleared.
        GVComponentsManager.instance.HideComponent(this.m_currentVSHeader.m_key);
        this.m_currentVSHeader = null;
        GVViewsManager.instance.SwitchToMenu();
        GVStatesManager.instance.CurrentChallenge = null;
      };
		  // Shows the play view, gives a solo header the round, then schedules effects: theme at
		  // 0.65 s, start taunt at 0.75 s and countdown sound at 0.95 s. When the view's cooldown
		  // finishes, the logic round and the header round start together.
		  GLEvents.RoundLoaded += delegate(Round round){
        GVViewsManager.instance.SwitchToView(GVViewKeys.CHALLENGE_PLAY);
        GVPopupsManager.instance.HideActivePopup();

        if(!GVStatesManager.instance.CurrentChallenge.IsMultiPlayer()){
          (this.m_currentVSHeader as GVVersusHeaderSolo).CurrentRound = round;
        }

        TimerUtil.instance.CreateDelay(0.75f, delegate() {
          this.m_audio.PlayTaunt(GVAudio.TAUNT_START);
        });

        TimerUtil.instance.CreateDelay(0.95f, delegate() {
          this.m_audio.PlaySoundDesign(GVAudio.SOUNDDESIGN_321Bing);
        });

        TimerUtil.instance.CreateDelay(0.65f, delegate() {
          //Set the theme when player is at half location
          GVThemeManager.instance.CurrentTheme = GVStatesManager.instance.CurrentChallenge.m_playlist.m_theme;
        });

        this.m_viewChallengePlay.StartCooldown(delegate() {
          GLCommands.StartRound();
          this.m_currentVSHeader.VStartRound();
        });
		  };

		  GLEvents.RoundStarted += delegate(Round round){
        GVViewsManager.instance.SwitchToView(GVViewKeys.CHALLENGE_PLAY);
		  };
		  GLEvents.RoundEnded += delegate(Round round){
        this.m_viewChallengeTurnEnd.Round = round;
        ShowTurnEnd();
		  };

      // Normal questions stop the song, play a success or failure taunt and stop the header timer.
      // Mini-challenges show their score, clear the current mini-challenge and hide their popup
      // after 2 s. Both paths then add the score and display the answer.
      GLEvents.QuestionAnswered +=  delegate(bool miniChallenge, bool success, int score, string givenAnswer, string trueAnswer) {
        if(!miniChallenge){
          this.m_audio.Stop();
          this.m_audio.PlayAnswerTaunt(success);
          this.m_currentVSHeader.StopTimer();
        }
        else {
          this.m_currentMiniChallenge.VShowScore();
          this.m_currentMiniChallenge = null;
          TimerUtil.instance.CreateDelay(2f, delegate(){
            GVPopupsManager.instance.HideActivePopup();
          });
        }

        this.m_currentVSHeader.AddScoreToPlayer(score);
        this.m_viewChallengePlay.DisplayAnswer(miniChallenge, success, score, givenAnswer, trueAnswer);
      };

      GLEvents.QuestionTicked +=  delegate(float time, float frequency) {
        this.m_currentVSHeader.SetTimerLevel(time);
      };

      // Mini-challenges show the start popup, then the type's popup about 6.33 s later (950/150)
      // and the type's taunt after 1 s, so the taunt plays before the popup swap. A type not in
      // the switch leaves popupKey null and shows nothing.
      GLEvents.QuestionChanged +=  delegate(Question question) {
        if(question.IsAMiniChallenge()){
          string popupKey = null;
          int tauntId = -1;
          switch(question.m_type){
            case MiniChallengeType.TAPTAP:
              popupKey = GVPopupKeys.MINIGAME_TAP;
              tauntId = GVAudio.TAUNT_TAP;
              this.m_currentMiniChallenge = this.m_popupChallengeTap;
              break;
            case MiniChallengeType.YELL:
              // This key has to match the popup object name "MINIGAME_SHOUT" used in
              // VGetReferences.
              popupKey = GVPopupKeys.MINIGAME_SHOUT;
              tauntId = GVAudio.TAUNT_YELL;
              this.m_currentMiniChallenge = this.m_popupChallengeYell;
              break;
            case MiniChallengeType.SHAKE:
              popupKey = GVPopupKeys.MINIGAME_SHAKE;
              tauntId = GVAudio.TAUNT_SHAKE;
              this.m_currentMiniChallenge = this.m_popupChallengeShake;
              break;
            case MiniChallengeType.SWIPE:
              popupKey = GVPopupKeys.MINIGAME_SWIPE;
              tauntId = GVAudio.TAUNT_SWIPE;
              this.m_currentMiniChallenge = this.m_popupChallengeSwipe;
              break;
          }

          if(popupKey != null){
            this.m_popupChallengeStart.Setup(question.m_type);
            GVPopupsManager.instance.ShowPopup(GVPopupKeys.MINIGAME_START);
            TimerUtil.instance.CreateDelay(950f/150f, delegate() {
              GVPopupsManager.instance.ShowPopup(popupKey);
            });
            TimerUtil.instance.CreateDelay(100f/100f, delegate() {
              GVAudio.instance.PlayTaunt(tauntId);
            });
          }
				}
        else{
          // Normal questions play their song and start the header timer before the play view
          // begins.
          this.m_audio.PlaySong(question);
          this.m_currentVSHeader.StartTimer();

          this.m_viewChallengePlay.StartPlay();
        }

		    // The question is handed to the play view in both branches.
		    this.m_viewChallengePlay.CurrentQuestion = question;
		  };

      // Scores are rounded up for display, so 12.2 shows as 13; updates arriving with no
      // mini-challenge active are ignored.
      GLEvents.MiniScoreChanged += delegate(string miniChallengeType, float currentScore) {
        if(this.m_currentMiniChallenge != null)
          this.m_currentMiniChallenge.Score = Mathf.CeilToInt(currentScore);
      };

      GLEvents.AchievementsListChanged += delegate(List<Achievement> achievements) {
        this.m_viewAchievements.Achievements = achievements;
      };
      // Stores the unlocked list and tries to show it; if the app is not ready yet, it stays
      // queued for a later call.
      GLEvents.AchievementsUnlocked += delegate(List<Achievement> achievements) {
        this.m_awaitingAchievements = achievements;
        this.ShowNewAchievements();
      };
      GLEvents.RanksReceived += delegate(List<Rank> top, Rank myRank) {
        this.m_viewLeaderboard.MyRank = myRank;
        this.m_viewLeaderboard.Ranks = top;
      };

		  // A bad-version error asks for confirmation and opens the store on confirm; any other
		  // code is shown as an error message looked up from the code.
		  GLEvents.NetworkError += delegate(string message, int errorCode){

        switch(errorCode)
        {
          case ErrorCode.BAD_VERSION:
            this.m_popupMessage.Mode = GVPopupMessage.MODE_CONFIRM;
            this.m_popupMessage.WaitingAction = ConfirmActions.UPDATE;
            this.m_popupMessage.SetMessage(LocalizedKeys.UPDATE, MessType.SUCCESS);
            GVPopupsManager.instance.ShowPopup(GVPopupKeys.MESSAGE);
            break;
          default:
            this.m_popupMessage.Mode = GVPopupMessage.MODE_MESSAGE;
            this.m_popupMessage.SetMessage(errorCode, MessType.ERROR);
            GVPopupsManager.instance.ShowPopup(GVPopupKeys.MESSAGE);
            break;
        }
		  };
	
		  // The loading popup is not shown while the rate prompt is awaiting an answer or while
		  // the achievements or tutorial popup is active. OperationEnded uses the same condition
		  // so it does not hide those popups.
		  GLEvents.OperationStarted +=  delegate(string action){
        if(
          !this.m_popupMessage.WaitingAction.Equals(ConfirmActions.RATE_APP) && 
          GVPopupsManager.instance.ActivePopup != GVPopupKeys.ACHIEVEMENTS && 
          GVPopupsManager.instance.ActivePopup != GVPopupKeys.TUTORIAL
        ){
    		  this.m_popupLoading.Action = action;
    		  GVPopupsManager.instance.ShowPopup(GVPopupKeys.LOADING);
        }
		  };
			
		  GLEvents.OperationEnded +=  delegate (string action){

        if(
          !this.m_popupMessage.WaitingAction.Equals(ConfirmActions.RATE_APP) && 
          GVPopupsManager.instance.ActivePopup != GVPopupKeys.ACHIEVEMENTS && 
          GVPopupsManager.instance.ActivePopup != GVPopupKeys.TUTORIAL
        )
		      GVPopupsManager.instance.HideActivePopup();
		  };

		  GLEvents.ClipNotFoundError +=  delegate(Question question){
		  };
		}

    /// <summary>
    /// Every GVUserForm present in the scene at subscription time reports its validation errors
    /// through the shared error popup; the Facebook account view and the taunt view are subscribed
    /// separately.
    /// </summary>
    private void SubscribeToForms()
    {
      GVUserForm [] forms = GameObject.FindObjectsOfType<GVUserForm>();

      foreach(GVUserForm form in forms){

        form.FormError += delegate (string errorLocalizedKey) {
          this.ShowErrorMessage(errorLocalizedKey);
        };
      }

      this.m_viewAccountNewFB.FormError += delegate (string errorLocalizedKey) {
        this.ShowErrorMessage(errorLocalizedKey);
      };

      this.m_viewChallengeTaunt.FormError += delegate (string errorLocalizedKey) {
        this.ShowErrorMessage(errorLocalizedKey);
      };
    }

    #endregion


    #region UTIL_FUNCTIONS

    /// <summary>
    /// Goes back from the pack view and, inside a challenge, shows the versus header again and
    /// replays its start.
    /// </summary>
    private void BackFromPlaylistPack(){
      GVViewsManager.instance.Back();
      if(this.m_currentVSHeader != null){
        GVComponentsManager.instance.ShowComponent(this.m_currentVSHeader.m_key);
        this.m_currentVSHeader.VStartChallenge();
      }
    }

    /// <summary>
    /// Shows the loading popup with the round-loading text, then loads the challenge after
    /// POPUP_DELAY.
    /// </summary>
    private void StartChallenge(){
      this.m_popupLoading.Action = LocalizedKeys.LOAD_ROUND;
      GVPopupsManager.instance.ShowPopup(GVPopupKeys.LOADING);
      TimerUtil.instance.CreateDelay(GVEventsHandler.POPUP_DELAY, delegate() {
        GLCommands.LoadChallenge();
      });
    }

		/// <summary>
		/// Reuses an existing header by re-showing its component, or creates one matching the
		/// challenge mode and starts it. The header is then put in playlist-selection mode and
		/// refreshed before the view switch.
		/// </summary>
		private void ShowPlaylistSelection()
		{
		  string headerId = GVStatesManager.instance.CurrentChallenge.IsMultiPlayer() ? 
		    ComponentId.VERSUS_HEADER_MULTI : 
		    ComponentId.VERSUS_HEADER_SOLO;

		  if(this.m_currentVSHeader == null){
		    this.m_currentVSHeader = GVComponentsManager.instance.ShowComponent(headerId) as GVVersusHeaderAbstract;
  		  this.m_currentVSHeader.VStartChallenge();
		  }
      else
        GVComponentsManager.instance.ShowComponent(headerId);

		  this.m_currentVSHeader.PlaylistSelection = true;
		  this.m_currentVSHeader.Refresh();
		  GVViewsManager.instance.SwitchToView(GVViewKeys.PLAYLIST_SELECTION);
		}
		
		/// <summary>
		/// Creates the multiplayer header if none exists. Challenges flagged m_fromFactory skip the
		/// turn-start view and load immediately; others reset the theme to standard and show the
		/// turn-start view.
		/// </summary>
		private void ShowTurnStart()
		{
      if(this.m_currentVSHeader == null){
        this.m_currentVSHeader = GVComponentsManager.instance.ShowComponent(ComponentId.VERSUS_HEADER_MULTI) as GVVersusHeaderMulti;
        this.m_currentVSHeader.Refresh();
      }
      this.m_currentVSHeader.PlaylistSelection = false;

      (this.m_currentVSHeader as GVVersusHeaderMulti).EnterChallenge();

      if(GVStatesManager.instance.CurrentChallenge.m_fromFactory){
        StartChallenge();
      }
      else{
  		  GVThemeManager.instance.CurrentTheme = Theme.STD;
        GVViewsManager.instance.SwitchToView(GVViewKeys.CHALLENGE_TURN_START);
      }
		}

		private void ShowTurnEnd()
		{
      GVViewsManager.instance.SwitchToView(GVViewKeys.CHALLENGE_TURN_END);
		}

    /// <summary>
    /// Passes the outcome to the multiplayer header, then picks draw, victory or lose in that order
    /// of checks.
    /// </summary>
    private void ShowEnd()
    {
      Challenge challenge = GVStatesManager.instance.CurrentChallenge;
      (this.m_currentVSHeader as GVVersusHeaderMulti).End(challenge.IsADraw(), challenge.DidIWin());
      GVViewsManager.instance.SwitchToView(GVStatesManager.instance.CurrentChallenge.IsADraw() ? GVViewKeys.CHALLENGE_DRAW : (GVStatesManager.instance.CurrentChallenge.DidIWin() ? GVViewKeys.CHALLENGE_VICTORY : GVViewKeys.CHALLENGE_LOSE));
    }

    /// <summary>
    /// Shared error display used by form errors and by the forgot-password input checks.
    /// </summary>
    private void ShowErrorMessage(string errorLocalizedKey)
    {
      this.m_popupMessage.Mode = GVPopupMessage.MODE_MESSAGE;
      this.m_popupMessage.SetMessage(errorLocalizedKey, MessType.ERROR);
      GVPopupsManager.instance.ShowPopup(GVPopupKeys.MESSAGE);
    }

    private void OpenStore()
    {
      Application.OpenURL("market://details?id=com.example.quizapp");
    }

    /// <summary>
    /// A refresh already running behind the loading popup absorbs this request and clears the
    /// pending flag. Otherwise the loading popup is shown under the same exclusions as
    /// OperationStarted, and the refresh is requested after 1 s.
    /// </summary>
    private void RefreshChallengesList()
    {
      //Do not refresh twice at a time
      if(GVPopupsManager.instance.ActivePopup == GVPopupKeys.LOADING && m_popupLoading.Action == NetworkAction.REFRESH_DATA){
        this.m_needARefresh = false; //make sure it's not still left true to not refresh 2 times in a row
        return;
      }

      this.m_popupLoading.Action = NetworkAction.REFRESH_DATA;
      if(
        !this.m_popupMessage.WaitingAction.Equals(ConfirmActions.RATE_APP) && 
        GVPopupsManager.instance.ActivePopup != GVPopupKeys.ACHIEVEMENTS && 
        GVPopupsManager.instance.ActivePopup != GVPopupKeys.TUTORIAL
      ){
          GVPopupsManager.instance.ShowPopup(GVPopupKeys.LOADING);
      }
      TimerUtil.instance.CreateDelay(1f, delegate(){
          this.GLCommands.RefreshChallenges();
      });
    }

    /// <summary>
    /// Refreshes immediately only on the logged-in menu; elsewhere the refresh waits for that menu
    /// to appear (see OnViewChanged).
    /// </summary>
    private void CheckRefresh(){
      switch(GVViewsManager.instance.CurrentViewKey){
        case GVViewKeys.MENU_LOGGED_IN:
          this.RefreshChallengesList();
        break;
        default:
          this.m_needARefresh = true;
        break;
      }
    }

    /// <summary>
    /// Shows queued achievements at most once per list: the popup opens with a taunt and music,
    /// closes after 4 s, and the queue is cleared. It does nothing until IsReady holds or while
    /// nothing is queued.
    /// </summary>
    private void ShowNewAchievements()
    {
      if(!this.IsReady || this.m_awaitingAchievements == null)
        return;

      this.m_popupAchievements.Achievements = this.m_awaitingAchievements;
      this.m_audio.PlayTaunt(GVAudio.TAUNT_ACHIEVEMENT);
      this.m_audio.PlayPeplum();
      GVPopupsManager.instance.ShowPopup(GVPopupKeys.ACHIEVEMENTS);
      TimerUtil.instance.CreateDelay(4f, delegate(){
        GVPopupsManager.instance.HideActivePopup();
      });
      this.m_awaitingAchievements = null;
    }
    #endregion

    /// <summary>
    /// Duration is measured before the timestamp is updated, so on resume it is the time since the
    /// last pause: paused at 100 s and resumed at 125 s gives 25 s. If no pause was recorded,
    /// m_lastPause is 0 and the duration is the time since startup.
    /// </summary>
    private void OnApplicationPause(bool paused) {
      float lastPauseDuration = (Time.realtimeSinceStartup - this.m_lastPause);
      if(paused){
        this.m_lastPause = Time.realtimeSinceStartup;
      }
      else{
        // After 20 s or more away, a logged-in player's challenge list is refreshed (or deferred).
        if(GVStatesManager.instance.IsLoggedIn && lastPauseDuration >= 20f){
          CheckRefresh();
        }

        //When a pause occurs for 20 secs or more
        if(lastPauseDuration >= 20f){
          //Refresh playlist to be sure they are all available
          this.GLCommands.RefreshPlaylists(true);
        }
      }
    }

    #region CALLBACK_METHODS
    /// <summary>
    /// Logs every view change, moves the multiplayer header down on victory or lose and up on the
    /// taunt view. On the logged-in menu, a pending refresh takes priority; otherwise queued
    /// achievements are shown.
    /// </summary>
    private void OnViewChanged(string view)
    {
      this.GLCommands.LogView(view);

      switch(view)
      {
        case GVViewKeys.CHALLENGE_VICTORY:
          (this.m_currentVSHeader as GVVersusHeaderMulti).Down();
          break;
        case GVViewKeys.CHALLENGE_LOSE:
          (this.m_currentVSHeader as GVVersusHeaderMulti).Down();
          break;
        case GVViewKeys.CHALLENGE_TAUNT:
          (this.m_currentVSHeader as GVVersusHeaderMulti).Up();
          break;
        case GVViewKeys.MENU_LOGGED_IN:
          if(this.m_needARefresh){
            this.RefreshChallengesList();
            this.m_needARefresh = false;
          }
          else{
            this.ShowNewAchievements();
          }
        break;
      }
    }

    /// <summary>
    /// Only FORGOT is handled: an empty value shows the empty-field error, an invalid email the
    /// email error, and a valid one closes the popup and requests password recovery. Other actions
    /// are ignored.
    /// </summary>
    private void OnPopupInputAction(string action, string value)
    {
      switch(action)
      {
        case ConfirmActions.FORGOT:
          if(value.Equals(string.Empty)){
            this.ShowErrorMessage(LocalizedKeys.ERROR_EMPTY);
          }
            else if(!GVUserForm.CheckEmailValidity(value)){
            this.ShowErrorMessage(LocalizedKeys.ERROR_EMAIL);
            }
            else{
            GVPopupsManager.instance.HideActivePopup();
            this.GLCommands.ForgotPassword(value);
            }
          break;
            default:
          break;
      }
    }

    /// <summary>
    /// Closes the message popup before acting, so any popup opened by the resulting command is not
    /// closed by this call. The args come from AddArg calls made when the popup was opened.
    /// </summary>
    private void OnPopupConfirmAction(string action, Dictionary<string, string> args)
    {
      GVPopupsManager.instance.HideActivePopup();
      switch(action)
      {
        case ConfirmActions.CONCEDE:
          this.m_audio.PlayTaunt(GVAudio.TAUNT_CONCEDE);
          GLCommands.ConcedeChallenge();
          break;
        case ConfirmActions.UNINSTALL:
          GLCommands.RemovePlaylist(args["code"]);
          break;
        case ConfirmActions.QUIT:
          GLCommands.Exit();
          break;
        // Both the rate prompt and the update prompt open the store page.
        case ConfirmActions.RATE_APP:
        case ConfirmActions.UPDATE:
          OpenStore();
          break;
        case ConfirmActions.REMOVE_FRIEND:
          GLCommands.RemoveFriend(long.Parse(args["id"]));
          break;
        case ConfirmActions.ERASE_ACCOUNT:
          GLCommands.EraseAccount();
          break;
      }
    }
    #endregion
  }
}
