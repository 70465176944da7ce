/*
 * Drives whole-game account and friend flows through Game. Each test types commands with Run, as a
 * player would, and asserts on the events the game raises, read back with WaitFor, whose array
 * holds the event's arguments. xUnit makes a new instance for every Fact, so each test starts its
 * own server. Dispose stops that server, clears QUIZ_SERVER and the two Facebook variables, logs
 * out of FB and resets EngineLoop, so no session, server or frame state carries into the next
 * test. Launch and SignUp are the common openings: a fresh game waited until it is a guest, then
 * that guest saved as an account with password pw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using UnityEngine;
using Xunit;

using Quiz.GameLogic.Accounts;
using Quiz.GameLogic.Push;
using QuizServer;

namespace Quiz.Tests
{
    /// <summary>
    /// Accounts and friends, typed as into the example, against the server stand-in.
    /// </summary>
    public class AccountJobTests : IDisposable
    {
        /// <summary>
        /// Created once per test instance, so ExpireAccessTokens and the restart in the session
        /// test act on this test's server only.
        /// </summary>
        private readonly Server m_server = Game.StartServer();

        /// <summary>
        /// Undoes every piece of process-wide state the tests touch; an FB_USER_ID left set by a
        /// Facebook test would otherwise let a later FacebookLogin sign in.
        /// </summary>
        public void Dispose()
        {
            m_server.Stop();
            Environment.SetEnvironmentVariable("QUIZ_SERVER", null);
            Environment.SetEnvironmentVariable("FB_USER_ID", null);
            Environment.SetEnvironmentVariable("FB_ACCESS_TOKEN", null);
            FB.Logout();
            EngineLoop.Reset();
        }

        [Fact]
        public void SaveAccountOfTheGuestCreatesTheAccountAndSignsItInAsNew()
        {
            Game game = Launch(Game.NewDataPath());
            AuthenticatedEventArgs args = SignUp(game, "alice");
            // IsNew separates a freshly created account from a sign-in of an existing one; a saved
            // guest must be new and must have received a non-zero id.
            Assert.True(args.IsNew);
            Assert.NotEqual(0, args.Player.m_id);
            Assert.Equal("alice@example.org", args.Player.m_email);
            // Also waits for the challenge list, so the test ends only after the sign-in has run
            // through to that event.
            game.WaitFor("ChallengesListChanged");
        }

        [Fact]
        public void LoginSignsInAndAWrongPasswordFallsBackToTheGuest()
        {
            Game game = Launch(Game.NewDataPath());
            SignUp(game, "bob");
            game.Run("Logout");
            game.WaitFor("Unauthenticated");

            game.Run("Login bob pw");
            // For ProfileChanged the Player is argument 0; for Authenticated the
            // AuthenticatedEventArgs is argument 1, and IsNew is false for a plain login.
            Assert.Equal("bob", ((Player)game.WaitFor("ProfileChanged")[0]).m_login);
            Assert.False(((AuthenticatedEventArgs)game.WaitFor("Authenticated")[1]).IsNew);
            game.WaitFor("ChallengesListChanged");

            game.Run("Logout");
            game.WaitFor("Unauthenticated");
            game.Run("Login bob wrong");
            // A rejected login reports its code as NetworkError's second argument, and the game is
            // left with a guest profile and unauthenticated.
            Assert.Equal(ErrorCode.ACCOUNT_PASSWORD_LOGIN_INVALID, game.WaitFor("NetworkError")[1]);
            Assert.True(((Player)game.WaitFor("ProfileChanged")[0]).IsAGuest);
            game.WaitFor("Unauthenticated");
        }

        [Fact]
        public void AfterExitTheNextLaunchSignsTheSavedPlayerIn()
        {
            // The data path is kept so that a second Game on the same folder can read what the
            // first one saved.
            string data = Game.NewDataPath();
            Game game = Launch(data);
            long id = SignUp(game, "carl").Player.m_id;
            game.Run("Exit");
            // Exit is observed only through Application.quitRequested.
            Assert.True(Application.quitRequested);

            Game next = new Game(data);
            next.WaitFor("GameInitialized");
            // No Login command is run here: the sign-in comes from the saved data alone, and the
            // matching id shows it is the same account.
            AuthenticatedEventArgs args = (AuthenticatedEventArgs)next.WaitFor("Authenticated")[1];
            Assert.Equal(id, args.Player.m_id);
            next.WaitFor("ChallengesListChanged");
        }

        [Fact]
        public void SaveAccountOfASignedInPlayerEditsItAndEmptyFieldsKeepTheirs()
        {
            Game game = Launch(Game.NewDataPath());
            long id = SignUp(game, "dora").Player.m_id;

            // Email and password left empty: the new login signs in with the old password.
            game.Run("SaveAccount dorothy   False");
            Player profile = ((AuthenticatedEventArgs)game.WaitFor("Authenticated")[1]).Player;
            // Editing keeps the account id, and a new Authenticated carries the updated profile.
            Assert.Equal(id, profile.m_id);
            Assert.Equal("dorothy", profile.m_login);
            Assert.Equal("dora@example.org", profile.m_email);
            Assert.Equal("pw", profile.m_password);
            Assert.False(profile.m_notifications);

            // With every field given, each one replaces its old value.
            game.Run("SaveAccount dorothy dot@example.org pw2 True");
            profile = ((AuthenticatedEventArgs)game.WaitFor("Authenticated")[1]).Player;
            Assert.Equal("dot@example.org", profile.m_email);
            Assert.Equal("pw2", profile.m_password);
            Assert.True(profile.m_notifications);
        }

        [Fact]
        public void LogoutGoesBackToTheGuestAndAnErasedAccountCanNoLongerSignIn()
        {
            Game game = Launch(Game.NewDataPath());
            SignUp(game, "emma");
            game.Run("Logout");
            Assert.True(((Player)game.WaitFor("ProfileChanged")[0]).IsAGuest);
            game.WaitFor("Unauthenticated");

            game.Run("Login emma pw");
            game.WaitFor("Authenticated");
            // EraseAccount runs while signed in; afterwards the same credentials fail with the
            // same code as a wrong password.
            game.Run("EraseAccount");
            game.WaitFor("Unauthenticated");
            game.Run("Login emma pw");
            Assert.Equal(ErrorCode.ACCOUNT_PASSWORD_LOGIN_INVALID, game.WaitFor("NetworkError")[1]);
        }

        [Fact]
        public void ForgotPasswordIsRecoveredForAKnownEmailOnly()
        {
            Game game = Launch(Game.NewDataPath());
            SignUp(game, "fred");
            game.Run("Logout");
            // Recovery is requested after Logout, without a signed-in player.
            game.Run("ForgotPassword fred@example.org");
            game.WaitFor("PasswordRecovered");
            game.Run("ForgotPassword nobody@example.org");
            Assert.Equal(ErrorCode.ACCOUNT_PLAYER_NOT_FOUND_WITH_EMAIL, game.WaitFor("NetworkError")[1]);
            // m_events holds every raised event by key; only the known address produced
            // PasswordRecovered.
            Assert.Single(game.m_events.FindAll(e => e.Key == "PasswordRecovered"));
        }

        [Fact]
        public void FriendsAreFoundFlaggedAddedSortedRefreshedAndRemoved()
        {
            Game game = Launch(Game.NewDataPath());
            // Three accounts are made in turn on one game, with a logout between them; the last
            // stays signed in and befriends the other two by id.
            long zoe = SignUp(game, "zoe").Player.m_id;
            game.Run("Logout");
            long amy = SignUp(game, "amy").Player.m_id;
            game.Run("Logout");
            SignUp(game, "zak");

            game.Run("AddFriend " + zoe);
            Assert.Equal("zoe", ((Player)game.WaitFor("FriendAdded")[0]).m_login);
            game.Run("AddFriend " + amy);
            game.WaitFor("FriendAdded");
            List<Player> friends = ((Player)game.WaitFor("ProfileChanged")[0]).m_friends;
            // Friends were added zoe first, yet the profile's list comes back sorted by login.
            Assert.Equal(new[] { "amy", "zoe" }, friends.ConvertAll(f => f.m_login));

            // The query is a single letter: z also matches the signed-in login, so the single
            // result shows the searcher is left out of results.
            game.Run("SearchAccount z");
            object[] found = game.WaitFor("AccountsFound");
            Player only = Assert.Single((List<Player>)found[0]);
            Assert.Equal("zoe", only.m_login);
            Assert.True(only.m_inMyFriendList);
            // AccountsFound's second argument is false for a login search; the Facebook search
            // test expects true.
            Assert.False((bool)found[1]);
            game.Run("SearchAccount m");
            // m lies inside amy rather than at its start, so matching is not limited to the
            // beginning of a login.
            Assert.True(Assert.Single((List<Player>)game.WaitFor("AccountsFound")[0]).m_inMyFriendList);

            game.Run("RemoveFriend " + zoe);
            Assert.Equal(new[] { "amy" }, ((Player)game.WaitFor("ProfileChanged")[0]).m_friends.ConvertAll(f => f.m_login));
            // A reload from the server must agree with the removal already applied to the profile.
            game.Run("RefreshFriends");
            Assert.Equal(new[] { "amy" }, ((Player)game.WaitFor("ProfileChanged")[0]).m_friends.ConvertAll(f => f.m_login));
            game.Run("SearchAccount zoe");
            // After removal the same account is found but no longer flagged as a friend.
            Assert.False(Assert.Single((List<Player>)game.WaitFor("AccountsFound")[0]).m_inMyFriendList);
        }

        [Fact]
        public void FacebookLoginCreatesTheLinkedAccountThenSignsItIn()
        {
            Game game = Launch(Game.NewDataPath());

            // Without a Facebook user nothing signs in.
            game.Run("FacebookLogin");
            // Twenty frames give FacebookLogin time to act; with no FB_USER_ID, neither account
            // creation nor a sign-in appears.
            game.Step(20);
            Assert.False(game.Raised("FacebookAccountCreationStarted") || game.Raised("Authenticated"));

            // These variables supply the FB user and token; a user with no linked account starts
            // account creation instead of signing in.
            Environment.SetEnvironmentVariable("FB_USER_ID", "fb-gina");
            Environment.SetEnvironmentVariable("FB_ACCESS_TOKEN", "token-gina");
            game.Run("FacebookLogin");
            game.WaitFor("FacebookAccountCreationStarted");
            // SaveAccount completes the creation with a login, empty email and password, and
            // notifications on; the new account carries the FB id.
            game.Run("SaveAccount gina   True");
            AuthenticatedEventArgs args = (AuthenticatedEventArgs)game.WaitFor("Authenticated")[1];
            Assert.True(args.IsNew);
            Assert.Equal("fb-gina", args.Player.m_fbId);

            game.Run("Logout");
            game.WaitFor("Unauthenticated");
            // The second FacebookLogin finds the linked account and signs it in without any
            // SaveAccount.
            game.Run("FacebookLogin");
            args = (AuthenticatedEventArgs)game.WaitFor("Authenticated")[1];
            Assert.False(args.IsNew);
            Assert.Equal("gina", args.Player.m_login);
        }

        [Fact]
        public void FacebookFriendsAreFoundAndInvited()
        {
            Game game = Launch(Game.NewDataPath());
            Environment.SetEnvironmentVariable("FB_USER_ID", "fb-hugo");
            Environment.SetEnvironmentVariable("FB_ACCESS_TOKEN", "token-hugo");
            // The first account is created through Facebook so that the Facebook search from the
            // second account can find it.
            game.Run("FacebookLogin");
            game.WaitFor("FacebookAccountCreationStarted");
            game.Run("SaveAccount hugo   True");
            game.WaitFor("Authenticated");
            game.Run("Logout");
            SignUp(game, "ines");

            game.Run("SearchFacebookAccounts");
            object[] found = game.WaitFor("AccountsFound");
            Assert.Equal("hugo", Assert.Single((List<Player>)found[0]).m_login);
            // The second argument is true for a Facebook search, where a login search gives false.
            Assert.True((bool)found[1]);

            // The invite shows up here only as console output containing FB.AppRequest, so
            // Console.Out is swapped for the call and restored in finally even if Run throws.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                game.Run("InviteFacebookFriends");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("FB.AppRequest", output.ToString());
        }

        [Fact]
        public void TheSessionSurvivesExpiredTokensAndAServerRestart()
        {
            Game game = Launch(Game.NewDataPath());
            SignUp(game, "jill");
            game.Run("Logout");
            SignUp(game, "jack");

            // The refresh token gets new tokens; after a restart, signing in again does.
            m_server.ExpireAccessTokens();
            // Searching right after the expiry must still return the result, so the expired access
            // token is renewed behind the call.
            game.Run("SearchAccount jill");
            Assert.Equal("jill", Assert.Single((List<Player>)game.WaitFor("AccountsFound")[0]).m_login);

            // Restarting on the same port keeps the game's server address valid while the
            // restarted server has to issue new tokens.
            m_server.Stop();
            m_server.Start(m_server.Port);
            game.Run("SearchAccount jill");
            Assert.Equal("jill", Assert.Single((List<Player>)game.WaitFor("AccountsFound")[0]).m_login);
            // Neither recovery raised a NetworkError at any point.
            Assert.False(game.Raised("NetworkError"));
        }

        [Fact]
        public void APushFromThePluginRaisesNotificationReceivedAndItsRegistrationIdIsKept()
        {
            Game game = Launch(Game.NewDataPath());
            // The push object is read by reflection from GLProfileManager's private m_gcm field on
            // its instance.
            GLAndroidPush push = (GLAndroidPush)typeof(GLProfileManager).GetField("m_gcm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GLProfileManager.instance);

            // The plugin calls its listener's methods by name.
            object listener = new GLAndroidPush.Listener(push);
            // onRegistered stores the registration id that push.Id then returns; onMessage takes a
            // JSON payload and raises NotificationReceived.
            listener.GetType().GetMethod("onRegistered").Invoke(listener, new object[] { "device-7" });
            listener.GetType().GetMethod("onMessage").Invoke(listener, new object[] { "{\"challengeId\":3}" });
            Assert.True(game.Raised("NotificationReceived"));
            Assert.Equal("device-7", push.Id);
        }

        /// <summary>
        /// A new game on the given data path counts as ready only once it reports Unauthenticated,
        /// that is, running as a guest.
        /// </summary>
        private static Game Launch(string data)
        {
            Game game = new Game(data);
            game.WaitFor("Unauthenticated");
            return game;
        }

        private static AuthenticatedEventArgs SignUp(Game game, string login)
        {
            game.Run("SaveAccount " + login + " " + login + "@example.org pw True");
            return (AuthenticatedEventArgs)game.WaitFor("Authenticated")[1];
        }
    }
}
