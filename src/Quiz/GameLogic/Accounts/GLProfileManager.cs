/*
 * Holds the current player profile as a singleton component and runs the account flows: saving,
 * password or Facebook sign-in, logout, friend search and edits, stats and achievement updates.
 * Most operations call GLAccountsNetwork with a callback, and the callback updates the profile and
 * raises one of the events below. Assigning Profile, and most edits to it, go through
 * OnProfileChanged, which recomputes friend flags and sorts friends by login before firing
 * ProfileChanged. IsAuthenticated changes only in OnAuthenticated and OnUnauthenticated, while
 * m_firstLogin, set by SaveAccount, travels into AuthenticatedEventArgs.IsNew. VAwake subscribes
 * to GLStatesManager and GLAccountsNetwork, so their instances must already be set by then.
 */
using SOLLETRO;
using Quiz.GameLogic.Achievements;
using Quiz.GameLogic.Challenges;
using Quiz.GameLogic.Push;
using Quiz.GameLogic.Social;
using Quiz.GameLogic.States;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Quiz.GameLogic.Accounts
{
  public class GLProfileManager : GameBehaviour
  {
    /// <summary>
    /// Name passed to every Guest profile built by the Guest property.
    /// </summary>
    public const string GUEST_NAME = "Noob";

    /// <summary>
    /// Set in Awake; if more than one manager awakes, the last one wins.
    /// </summary>
    public static GLProfileManager instance;

    private bool m_authenticated;
    /// <summary>
    /// True only after SaveAccount runs for a guest profile, so the sign-in that follows reports
    /// IsNew. Cleared when a registered profile is saved and on Logout.
    /// </summary>
    private bool m_firstLogin;
    private Player m_profile;

    /// <summary>
    /// Created in VAwake. Its Id is sent with every Authenticate call and returned by PushID, so
    /// neither works before VAwake.
    /// </summary>
    private GLAndroidPush m_gcm;
    private GLIOSPush m_apn;

    /// <summary>
    /// Reading never returns null, because a missing profile is replaced by a blank Player without
    /// raising ProfileChanged. Setting always runs OnProfileChanged, which iterates and re-sorts
    /// the new profile's m_friends.
    /// </summary>
    public Player Profile
    {
      get
      {
        if (m_profile == null)
          m_profile = new Player ();

        return m_profile;
      }

      set
      {
        m_profile = value;
        OnProfileChanged(m_profile);
      }
    }

    public bool IsAuthenticated
    {
      get{ return m_authenticated; }
    }

    public string PushID
    {
      get{ return m_gcm.Id; }
    }

    /// <summary>
    /// Builds a new Player on every read, so guest checks compare m_id with PlayerId.GUEST rather
    /// than comparing references.
    /// </summary>
    public static Player Guest
    {
      get{ return new Player(PlayerId.GUEST, string.Empty, GUEST_NAME, string.Empty); }
    }

    #region EVENTS
    public event PlayerHandler ProfileChanged;
    public event EventHandler<AuthenticatedEventArgs> Authenticated;
    public event UnauthenticatedHandler Unauthenticated;
    public event PlayerHandler Disconnected;
    public event AccountsFoundHandler AccountsFound;
    public event PlayerHandler FriendAdded;
    public event FacebookAccountCreationStartedHandler FacebookAccountCreationStarted;
    public event SimpleHandler PasswordRecovered;
    public event SimpleHandler NotificationReceived;
    #endregion

    #region UNITY BEHAVIOUR IMPLEMENTATION
    internal void Awake()
    {
      instance = this;
      // Assigning through Profile raises ProfileChanged for any handler that is already
      // subscribed.
      Profile = Guest;
    }

    internal override void VAwake()
    {
      base.VAwake();

      m_firstLogin = false;

      m_gcm = new GLAndroidPush();
      m_gcm.Register();
      // The push payload is ignored; only NotificationReceived is raised.
      m_gcm.Message += (Dictionary<string, System.Object> table) => { OnNotificationReceived(); };

      // A change in the challenge list refreshes each friend's opened-challenge flag without
      // raising ProfileChanged.
      GLStatesManager.instance.ChallengesListChanged += (List<Challenge> challenges) =>
      {
        CheckFriendsOpenedChallenge(Profile.m_friends);
        SetBadgeNumber(challenges);
      };

      // Any authentication failure reported by the network layer logs the player out, which resets
      // the profile to Guest.
      GLAccountsNetwork.instance.AuthenticationFailed += (string message, int errorCode) => { Logout(); };
    }

    internal override void VUpdate()
    {
      base.VUpdate();
    }
    #endregion

    #region API
    /// <summary>
    /// For a registered profile, empty arguments keep the stored login, password and email, and the
    /// notifications flag is honoured. For a guest, notifications are forced on and the next
    /// sign-in is marked as a first login. Once the server saves, the player signs in with the
    /// credentials it returns.
    /// </summary>
    public void SaveAccount(string login, string email, string password, bool notifications)
    {
      bool allowNotif = true;

      if (!Profile.m_id.Equals(PlayerId.GUEST))
      {
        if (login.Equals(string.Empty))
          login = Profile.m_login;

        if (password.Equals(string.Empty))
          password = Profile.m_password;

        if (email.Equals(string.Empty))
          email = Profile.m_email != null ? Profile.m_email : string.Empty;

        allowNotif = notifications;
        m_firstLogin = false;
      }
      else
      {
        m_firstLogin = true;
        allowNotif = true;
      }

      GLAccountsNetwork.instance.SaveAccount(
        Profile.m_id, login, email, password, Profile.m_fbId, allowNotif, 
        (Player profile) => 
        {
          // A Facebook token is sent only when Facebook is logged in and the returned profile has
          // a Facebook id; otherwise an empty string is sent.
          string facebookAcessToken = (GLFacebookManager.instance.LoggedIn && profile.m_fbId != string.Empty) ? GLFacebookManager.instance.AccessToken : string.Empty;
          Authenticate(profile.m_login, profile.m_password, profile.m_fbId, facebookAcessToken);
        }
      );
    }

    public void EraseAccount()
    {
      // The local logout runs only after the server confirms the erase.
      GLAccountsNetwork.instance.EraseAccount(Profile.m_id, () => { Logout(); });
    }

    public void AuthenticateFacebook()
    {
      GLFacebookManager.instance.Login(OnFacebookLoggedIn);
    }

    public void Authenticate(string login, string password)
    {
      Authenticate (login, password, string.Empty, string.Empty);
    }

    private void Authenticate(string login, string password, string fbId, string accessToken)
    {
      GLAccountsNetwork.instance.Authenticate(login, password, fbId, accessToken, m_gcm.Id, AuthenticateCallback);
    }

    /// <summary>
    /// The order matters here. Profile is replaced first, so that setting Achievements makes
    /// GLAchievements merge against the new profile's m_achievements. Only then is Authenticated
    /// raised, carrying the m_firstLogin value.
    /// </summary>
    private void AuthenticateCallback(Player profile, List<Achievement> achievements)
    {
      Profile = profile;
      GLAchievements.instance.Achievements = achievements;
      AuthenticatedEventArgs args = new AuthenticatedEventArgs(m_profile, m_firstLogin);
      OnAuthenticated(args);
    }

    /// <summary>
    /// Caches and the Facebook session are cleared at once. The reset to Guest and the
    /// Unauthenticated event wait for the server callback, where setting Achievements to null
    /// leaves an empty list.
    /// </summary>
    public void Logout()
    {
      GLAccountsNetwork.instance.ClearCache();
      GLChallengesNetwork.instance.ClearCache();

      m_firstLogin = false;

      GLFacebookManager.instance.Logout();

      GLAccountsNetwork.instance.Logout(() => 
      {
        GLAchievements.instance.Achievements = null;

        Profile = Guest;

        OnUnauthenticated();
      });
    }

    public void SearchAccount(string key)
    {
      // Results get friend and open-challenge flags before AccountsFound fires, with
      // facebookFriends set to false.
      GLAccountsNetwork.instance.SearchAccount (Profile.m_id, key, (List<Player> profiles) =>
      {
        CheckInMyFriendlist(profiles);
        CheckFriendsOpenedChallenge(profiles);
        OnAccountsFound(profiles, false);
      });
    }

    public void RefreshFriends()
    {
      GLAccountsNetwork.instance.RefreshFriends (Profile.m_id, (List<Player> profiles) =>
      {
        // This replaces the whole list. OnProfileChanged then re-flags it and sorts it by login.
        Profile.m_friends = profiles;

        OnProfileChanged(Profile);
      });
    }

    /// <summary>
    /// Each known key is parsed with int.Parse, which throws FormatException on non-numeric text.
    /// hasChanged gathers the differences, so ProfileChanged fires at most once and only if some
    /// value moved. For example, {"nbOfGamesWon":"5"} with m_victories already 5 raises nothing.
    /// </summary>
    public void RefreshStats(Dictionary<string, string> stats)
    {
      bool hasChanged = false;

      if (stats.ContainsKey("nbOfGamesWon"))
      {
        int won = int.Parse(stats["nbOfGamesWon"]);
        hasChanged = m_profile.m_victories != won;
        m_profile.m_victories = won;
      }

      if (stats.ContainsKey("nbOfGamesLost"))
      {
        int lost = int.Parse(stats["nbOfGamesLost"]);
        hasChanged = hasChanged || m_profile.m_defeats != lost;
        m_profile.m_defeats = lost;
      }

      if (stats.ContainsKey("nbOfGamesDraw"))
      {
        int draw = int.Parse(stats["nbOfGamesDraw"]);
        hasChanged = hasChanged || m_profile.m_draws != draw;
        m_profile.m_draws = draw;
      }

      if (stats.ContainsKey("nbOfWinningStreak"))
      {
        int victoriesStreak = int.Parse(stats["nbOfWinningStreak"]);
        hasChanged = hasChanged || m_profile.m_victoriesStreak != victoriesStreak;
        m_profile.m_victoriesStreak = victoriesStreak;
      }

      if (stats.ContainsKey("nbOfLosingStreak"))
      {
        int defeatsStreak = int.Parse(stats["nbOfLosingStreak"]);
        hasChanged = hasChanged || m_profile.m_defeatsStreak != defeatsStreak;
        m_profile.m_defeatsStreak = defeatsStreak;
      }

      if (stats.ContainsKey("highscore"))
      {
        int highscore = int.Parse(stats["highscore"]);
        hasChanged = hasChanged || m_profile.m_highscore != highscore;
        m_profile.m_highscore = highscore;
      }

      if (stats.ContainsKey("bonusAvatar"))
      {
        hasChanged = hasChanged || m_profile.m_leaderboardAvatar != stats["bonusAvatar"];
        m_profile.m_leaderboardAvatar = stats["bonusAvatar"];
      }

      if (stats.ContainsKey("avatar"))
      {
        string avatarSpriteName = string.Empty;

        // bonusAvatar is split on ':' and its second part is used as a sprite name, e.g. "a:owl"
        // gives "owl"; a value with no ':' names none. The avatar counts as changed only if the new
        // value differs from both the current sprite and that name.
        if (stats.ContainsKey("bonusAvatar"))
          avatarSpriteName = (stats["bonusAvatar"] != null && stats["bonusAvatar"].Contains(":") ? stats["bonusAvatar"].Split(':')[1] : null);

        hasChanged = hasChanged || (m_profile.m_avatar.m_sprite != stats["avatar"] && m_profile.m_avatar.m_sprite != avatarSpriteName);
        m_profile.m_avatar.m_sprite = stats["avatar"];
      }

      if (hasChanged)
        OnProfileChanged(m_profile);
    }

    public void SearchFacebookAccounts()
    {
      // When Facebook is not logged in, the method logs in first and then calls itself again from
      // the login callback.
      if (!GLFacebookManager.instance.LoggedIn)
      {
        GLFacebookManager.instance.Login ((string facebookId, string fbAccessToken) => { SearchFacebookAccounts(); });
      }
      else
      {
        GLAccountsNetwork.instance.SearchFacebookAccounts (Profile.m_id, FB.AccessToken, (List<Player> profiles) =>
        {
          // Results get the same flags as in SearchAccount, but AccountsFound reports them as
          // Facebook friends.
          CheckInMyFriendlist(profiles);
          CheckFriendsOpenedChallenge(profiles);
          OnAccountsFound(profiles, true);
        });
      }
    }

    public void AddFriend(long friendId)
    {
      // On success the account cache is cleared and the friend is appended. FriendAdded fires
      // first, then ProfileChanged, which re-sorts the list to include the new friend.
      GLAccountsNetwork.instance.AddFriend (Profile.m_id, friendId, (Player profile) =>
      {
        GLAccountsNetwork.instance.ClearCache();

        m_profile.m_friends.Add(profile);
        OnFriendAdded(profile);
        OnProfileChanged(m_profile);
      });
    }

    public void InviteFacebookFriend()
    {
      GLFacebookManager.instance.InviteFriends ();
    }

    public void RemoveFriend(long friendId)
    {
      // The returned Player is matched to the list entry by id, not by reference. The break right
      // after Remove is required, because changing a List while a foreach walks it throws
      // InvalidOperationException on the next step.
      GLAccountsNetwork.instance.RemoveFriend (Profile.m_id, friendId, (Player profile) =>
      {
        GLAccountsNetwork.instance.ClearCache();

        foreach (Player friend in Profile.m_friends)
        {
          if (friend.m_id.Equals(profile.m_id))
          {
            m_profile.m_friends.Remove(friend);
            OnProfileChanged(m_profile);
            break;
          }
        }
      });
    }

    public void ForgotPassword(string email)
    {
      // PasswordRecovered is raised from the server callback.
      GLAccountsNetwork.instance.RecoverPassword(email, OnPasswordRecovered);
    }

    /// <summary>
    /// Only achievements whose id the profile lacks are added, yet ProfileChanged fires even when
    /// nothing was added.
    /// </summary>
    public void UnlockAchievements(List<Achievement> achievements)
    {
      foreach (Achievement a in achievements)
      {
        if (!Profile.HasAchievement(a.m_id))
          Profile.m_achievements.Add(a);
      }

      OnProfileChanged(Profile);
    }

    public Player GetFriend(long id)
    {
      return Profile.GetFriend(id);
    }

    public bool HasFriend(long id)
    {
      return GetFriend(id) != null;
    }

    /// <summary>
    /// The four localization variables are set before either share path, so the localized strings
    /// can fill them in. A network value other than "FB" or "Twitter" sets the variables and does
    /// nothing else.
    /// </summary>
    public void ShareScore(string network)
    {
      Challenge challenge = GLChallengeHandler.instance.CurrentChallenge;

      SOLLETRO.Localization.Localize.instance.SetVariable("opponent", challenge.Opponent.m_login);
      SOLLETRO.Localization.Localize.instance.SetVariable("playlist", challenge.m_playlist.m_name);
      SOLLETRO.Localization.Localize.instance.SetVariable("myScore", challenge.GetChallengeScoreOf(challenge.m_currentNumber).ToString());
      SOLLETRO.Localization.Localize.instance.SetVariable("hisScore", challenge.GetChallengeScoreOf(challenge.m_opponentNumber).ToString());

      switch (network)
      {
        case "FB":
          GLFacebookManager.instance.ShareScore(challenge);
          break;

        case "Twitter":
          // The message key is chosen in the order draw, then victory, then defeat.
          string message = challenge.IsADraw() 
                         ? "global.twitter.share.draw.body"
                         : challenge.DidIWin()
                            ? "global.twitter.share.victory.body"
                            : "global.twitter.share.defeat.body";

          string twitterUrl = "pic.twitter.com/dZlpQFTF0w";
          string text = SOLLETRO.Localization.Localize.instance.ThatString(message) + " " + twitterUrl;
          // The text and the fixed "fr" language are URL-escaped before the tweet-intent URL is
          // opened in the browser.
          string url = "http://twitter.com/intent/tweet?text=" + WWW.EscapeURL(text) + "&lang=" + WWW.EscapeURL("fr");

          Application.OpenURL(url);
          break;
      }
    }

    public void RegisterAPN()
    {
    }
    #endregion

    #region PRIVATE METHODS
    /// <summary>
    /// Marks each player with whether GLStatesManager already holds a challenge against their id.
    /// </summary>
    private void CheckFriendsOpenedChallenge(List<Player> profiles)
    {
      foreach (Player profile in profiles)
        profile.m_openedChallenge = GLStatesManager.instance.HasAlreadyAChallengeAgainst (profile.m_id);
    }

    private void SetBadgeNumber(List<Challenge> challenges)
    {
    }

    /// <summary>
    /// Marks each player with whether their id is in the current profile's friend list.
    /// </summary>
    private void CheckInMyFriendlist(List<Player> profiles)
    {
      foreach (Player profile in profiles)
        profile.m_inMyFriendList = HasFriend(profile.m_id);
    }
    
    private void CheckAvatar(Player profile)
    {
    }
    #endregion

    #region CALLBACKS
    /// <summary>
    /// Acts only if Facebook is logged in and no sign-in has happened yet. An existing account
    /// signs in with empty login and password plus the Facebook id and token. Otherwise the
    /// Facebook id is stored on the profile so a later SaveAccount sends it, and
    /// FacebookAccountCreationStarted is raised.
    /// </summary>
    private void OnFacebookLoggedIn(string facebookId, string fbAccessToken)
    {
      if (GLFacebookManager.instance.LoggedIn && !instance.IsAuthenticated)
      {
        GLAccountsNetwork.instance.AccountExists (facebookId, delegate(bool accountExist)
        {
          if (accountExist)
          {
            Authenticate(string.Empty, string.Empty, facebookId, fbAccessToken);
          }
          else
          {
            Profile.m_fbId = facebookId;
            OnFacebookAccountCreationStarted();
          }
        });
      }
    }
    #endregion

    #region EVENT HANDLERS
    private void OnAuthenticated(AuthenticatedEventArgs args)
    {
      // The flag is set before the event, so handlers already see IsAuthenticated as true.
      m_authenticated = true;

      if (Authenticated != null)
        Authenticated (this, args);
    }

    private void OnUnauthenticated()
    {
      m_authenticated = false;

      if (Unauthenticated != null)
        Unauthenticated ();
    }

    private void OnFacebookAccountCreationStarted()
    {
      if (FacebookAccountCreationStarted != null)
        FacebookAccountCreationStarted ();
    }

    private void OnDisconnected(Player profile)
    {
      if (Disconnected != null)
        Disconnected (profile);
    }

    private void OnAccountsFound(List<Player> accounts, bool facebookFriends)
    {
      if (AccountsFound != null)
        AccountsFound (accounts, facebookFriends);
    }

    private void OnFriendAdded(Player friend)
    {
      if (FriendAdded != null)
        FriendAdded (friend);
    }

    /// <summary>
    /// Flags are recomputed first, then m_friends is replaced by a new list sorted by login, then
    /// handlers run. For example, "zed","amy" becomes "amy","zed". Code still holding the old list
    /// reference keeps the old order.
    /// </summary>
    private void OnProfileChanged(Player profile)
    {
      CheckAvatar(profile);
      CheckFriendsOpenedChallenge(profile.m_friends);
      CheckInMyFriendlist(profile.m_friends);
      profile.m_friends = profile.m_friends.OrderBy(f => f.m_login).ToList();

      if (ProfileChanged != null)
        ProfileChanged (profile);
    }

    private void OnPasswordRecovered()
    {
      if (PasswordRecovered != null)
        PasswordRecovered ();
    }

    private void OnNotificationReceived()
    {
      if (NotificationReceived != null)
        NotificationReceived ();
    }
    #endregion
  }
}
