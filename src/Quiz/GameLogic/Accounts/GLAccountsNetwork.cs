/*
 * Sends the game's account requests (sign-in, account checks and saving, player search, deletion,
 * friend lists, random opponents and password recovery) to one dispatch endpoint through the
 * inherited request machinery. Each public method packs its arguments into a string-keyed
 * dictionary, builds a Request that names an action and the response type it expects, and sends
 * it. A success lambda turns the returned JSON dictionaries into Player or Achievement objects and
 * passes them to the caller's callback, while some failure lambdas raise one of the class's error
 * events. Authenticate stores the returned tokens, Logout clears them, and VRefreshToken signs in
 * again and then resends a waiting request when no refresh token is held.
 */
using SOLLETRO.Network;
using System.Collections.Generic;
using SOLLETRO.Utils;
using UnityEngine;

namespace Quiz.GameLogic.Accounts {
	/// <summary>
	/// SendRequest, OnNetworkError, accessToken, refreshToken and the OAuth client values are not
	/// declared in this class and are used as members of the Networker base.
	/// </summary>
	public class GLAccountsNetwork : Networker {
		////////////////////////////////////////////////////////
		private const string API_ACCOUNTS = "https://api.example/aitf/dispatch";

		////////////////////////////////////////////////////////
		/// Account requests keys
		private const string KEY_ID = "id";
		/// <summary>
		/// Each key names a field in the request dictionaries, so the server must expect these
		/// exact spellings; KEY_PASSWORD also serves as the OAuth grant type in Authenticate.
		/// </summary>
		private const string KEY_LOGIN = "login";
		private const string KEY_PASSWORD = "password";
		private const string KEY_FACEBOOK_ID = "facebookId";
		private const string KEY_FB_ACCESS_TOKEN = "fbAccessToken";
		private const string KEY_EMAIL = "email";
		private const string KEY_PLAYER_ID = "playerId";
		private const string KEY_FRIEND_ID = "friendId";
		private const string KEY_GCM = "gcmRegistrationId";
		private const string KEY_APN = "apnDeviceToken";
		private const string KEY_NOTIFICATIONS = "notify";
		private const string KEY_GAME_VERSION = "gameVersion";
		private const string KEY_MODEL = "model";
		private const string KEY_SYSTEM = "system";
		private const string KEY_GRAPHICS_VENDOR = "graphicsVendor";
		private const string KEY_GRAPHICS_VERSION = "graphicsVersion";
		private const string KEY_GRAPHICS_MEMORY = "graphicsMemory";
		////////////////////////////////////////////////////////
		public delegate void AuthenticationCallbackHandler(Player player, List<Achievement> achievements);
		public delegate void AccountExistsCallBackHandler(bool accountExists);
		
		/// <summary>
		/// Awake assigns this, so it is null until an instance has woken, and with several
		/// instances the last one to wake wins.
		/// </summary>
		public static GLAccountsNetwork instance;
		////////////////////////////////////////////////////////
		public event NetworkErrorHandler AuthenticationFailed;
		/// <summary>
		/// Each event is raised only from the failure lambda of its matching request. Several other
		/// requests have no event at all, so their failures never reach a listener.
		/// </summary>
		public event NetworkErrorHandler SaveAccountFailed;
		public event NetworkErrorHandler AddFriendFailed;
		public event NetworkErrorHandler RemoveFriendFailed;

		////////////////////////////////////////////////////////
		internal void Awake() {
			instance = this;
		}
		////////////////////////////////////////////////////////
		public void Authenticate(string login, string password, string userId, string fbAccessToken, string pushId, AuthenticationCallbackHandler callback) {
            // request_data is the action's payload, while additional_data becomes extra POST
            // arguments in the shape of an OAuth token request.
            var request_data = new Dictionary<string, object>();
            var additional_data = new Dictionary<string, string>();
            // An empty Facebook token selects the password grant, and any other token selects
            // client_credentials; fbAccessToken must not be null, which is why callers pass
            // string.Empty rather than null.
            additional_data.Add("grant_type", fbAccessToken.Equals(string.Empty) ? KEY_PASSWORD : "client_credentials");
            additional_data.Add("client_id", OAUTH_CLIENT_ID);
            additional_data.Add("client_secret", OAUTH_CLIENT_SECRET);
            additional_data.Add("username", login);
            additional_data.Add(KEY_PASSWORD, password);

            // Both the login path and the Facebook path send the same set of keys, and whichever
            // credentials are unused are left as empty strings.
            request_data.Add(KEY_LOGIN, login);
            request_data.Add(KEY_PASSWORD, password);
            request_data.Add(KEY_FACEBOOK_ID, userId);
            request_data.Add(KEY_FB_ACCESS_TOKEN, fbAccessToken);
            request_data.Add(KEY_GCM, string.Empty);
            request_data.Add(KEY_APN, string.Empty);
			// The game version and device details are sent with every sign-in; graphicsMemorySize
			// is an int, which is why the dictionary holds object values.
			request_data.Add(KEY_GAME_VERSION, GlobalParams.GAME_VERSION);
			request_data.Add(KEY_MODEL, SystemInfo.deviceModel);
			request_data.Add(KEY_SYSTEM, SystemInfo.operatingSystem);
			request_data.Add(KEY_GRAPHICS_VENDOR, SystemInfo.graphicsDeviceVendor);
			request_data.Add(KEY_GRAPHICS_VERSION, SystemInfo.graphicsDeviceVersion);
			request_data.Add(KEY_GRAPHICS_MEMORY, SystemInfo.graphicsMemorySize);

			// KEY_GCM was always added a few lines earlier with an empty value, so this branch
			// overwrites that placeholder with pushId and the else arm is not reached; KEY_APN
			// stays empty.
			if(request_data.ContainsKey(KEY_GCM)) request_data[KEY_GCM] = pushId;
			else request_data.Add(KEY_GCM, pushId);
			
            // The response root must contain "profile", "achievements", "accessToken" and
            // "refreshToken"; indexing a missing key throws instead of returning null.
            Request req = Request.GetRequest(typeof(Dictionary<string, object>), NetworkAction.AUTHENTICATE, API_ACCOUNTS, request_data, (response) => {
                var json_root = response.m_data as Dictionary<string, object>;
                var player_data = json_root["profile"] as Dictionary<string, object>;
                var achievements_data = json_root["achievements"] as List<object>;
                var achievements = new List<Achievement>();

                // These tokens are stored before the profile is checked, so a response with a
                // malformed profile still leaves the session signed in.
                accessToken = json_root["accessToken"] as string;
                refreshToken = json_root["refreshToken"] as string;
                
                var player = new Player();
                player = JSONCoder.Deserialize(player_data, player) as Player;

                // Achievements are built in server order before the player check, and every entry
                // is added even when its deserialization returns null.
                foreach (var achievement_data in achievements_data) {
                    var achievement = new Achievement();
                    achievement = JSONCoder.Deserialize(achievement_data as Dictionary<string, object>, achievement) as Achievement;

                    achievements.Add(achievement);
                }

                // A null player goes to OnNetworkError as a malformed answer and the callback is
                // skipped, so the caller waiting on callback gets nothing.
                if (player == null) {
                    OnNetworkError(null, "Could not deserialize the player profile.", ErrorCode.ANSWER_MALFORMED);
                } else {
                    if(callback != null)
                        callback(player, achievements);
                }
            }, (response) => {
				// The server's message is forwarded, but the code is always DATA_INCORRECT
				// whatever the cause of the failure was.
				if (AuthenticationFailed != null)
                    AuthenticationFailed(response.m_message, ErrorCode.DATA_INCORRECT);
            });

            // The extra POST arguments are attached after the request is built and before it is
            // sent; if this order is changed, the OAuth fields are left out.
            req.m_addPostArgs = additional_data;

			SendRequest(req);
		}
		////////////////////////////////////////////////////////
		public void AccountExists(string userId, AccountExistsCallBackHandler callback) {
            var request_data = new Dictionary<string, object> {
                { KEY_FACEBOOK_ID, userId }
			};

			// The response is read as a bool and cast directly, so any other payload type throws
			// inside the lambda.
			Request req = Request.GetRequest(typeof(bool), NetworkAction.ACCOUNT_EXISTS, API_ACCOUNTS, request_data, (response) => {
				if(callback != null)
					callback((bool)response.m_data);
			}, (response) => {
            });
            
            SendRequest(req);
		}
		////////////////////////////////////////////////////////
		public void Logout(SimpleCallback callback) {
			// Only the locally held tokens are cleared and no request goes to the server; the
			// callback runs at once. After this, refreshToken is null, so VRefreshToken will sign
			// in again from stored credentials.
			accessToken = null;
			refreshToken = null;
			if(callback != null)
				callback();
		}
		////////////////////////////////////////////////////////
		public void SaveAccount(long id, string login, string email, string password, string facebookId, bool notifications,
			PlayerHandler callback) {
            // The same CREATE_ACCOUNT action serves both creating and updating, with id telling
            // the server which account to change.
            var request_data = new Dictionary<string, object> {
				{ KEY_ID, id },
				{ KEY_LOGIN, login },
                { KEY_EMAIL, email },
                { KEY_PASSWORD, password },
                { KEY_FACEBOOK_ID, facebookId },
                { KEY_NOTIFICATIONS, notifications }
			};

			// The callback receives whatever Deserialize returns, including null, because this
			// path has no malformed-answer check, unlike AddFriend.
			Request req = Request.GetRequest(typeof(Dictionary<string, object>), NetworkAction.CREATE_ACCOUNT, API_ACCOUNTS, request_data, (response) => {
                var player = new Player();
                player = JSONCoder.Deserialize(response.m_data as Dictionary<string, object>, player) as Player;

                if (callback != null)
                    callback(player);
			}, (response) => {
				if (SaveAccountFailed != null)
                    SaveAccountFailed(response.m_message, ErrorCode.DATA_INCORRECT);
			});

			SendRequest(req);
		}
		////////////////////////////////////////////////////////
		public void SearchAccount(long playerId, string keyword, PlayersHandler callback) {
            var request_data = new Dictionary<string, object> {
				{ KEY_PLAYER_ID, playerId },
				{ KEY_LOGIN, keyword },
            };

            // The server must answer with a JSON array; a null list makes the foreach throw.
            Request req = Request.GetRequest(typeof(List<object>), NetworkAction.SEARCH_ACCOUNT, API_ACCOUNTS, request_data, (response) => {
                var accounts = new List<Player>();
                var accounts_data = response.m_data as List<object>;

			    // Bad entries are reported and skipped while the loop goes on. For example, with
			    // three entries where the second is not an object, OnNetworkError fires once and
			    // the callback gets two players.
			    foreach(var data in accounts_data) {
                    var account_data = data as Dictionary<string, object>;

                    if (account_data != null) {
                        var account = new Player();
                        account = JSONCoder.Deserialize(account_data, account) as Player;

                        if (account != null)
                            accounts.Add(account);
                        else
                            OnNetworkError(null, "Could not deserialize the profile player.", ErrorCode.ANSWER_MALFORMED);
                    } else
                        OnNetworkError(null, "Could not deserialize the accounts list.", ErrorCode.ANSWER_MALFORMED);
                }

                // The callback runs even when every entry failed, and in that case it receives an
                // empty list.
                if (callback != null)
                    callback(accounts);
			}, (response) => {
            });

			SendRequest(req);
		}
		////////////////////////////////////////////////////////
		public void EraseAccount(long playerId, System.Action callback) {
            var request_data = new Dictionary<string, object> {
				{ KEY_PLAYER_ID, playerId }
			};

			Request req = Request.GetRequest(typeof(bool), NetworkAction.DELETE_ACCOUNT, API_ACCOUNTS, request_data, (response) => {
				if (callback != null)
					callback();
			}, (response) => {
            });
            
            SendRequest(req);
		}
		////////////////////////////////////////////////////////
		public void RefreshFriends(long playerId, PlayersHandler callback) {
            var request_data = new Dictionary<string, object> {
				{ KEY_PLAYER_ID, playerId }
			};

            // This uses the cached request variant with key "refreshFriends" and a 30f duration,
            // so repeated calls may be served from the cache instead of the server.
            Request req = Request.GetCachedRequest(typeof(List<object>), NetworkAction.REFRESH_FRIENDS, API_ACCOUNTS, request_data, "refreshFriends", 30f, (response) => {
                var friends = new List<Player>();
                var friends_data = response.m_data as List<object>;
			    
                foreach (var data in friends_data) {
                    var account_data = data as Dictionary<string, object>;

                    if (account_data != null) {
                        var account = new Player();
                        account = JSONCoder.Deserialize(account_data, account) as Player;

                        if (account != null)
                            friends.Add(account);
                        else
                            OnNetworkError(null, "Could not deserialize the profile player.", ErrorCode.ANSWER_MALFORMED);
                    } else
                        OnNetworkError(null, "Could not deserialize the accounts list.", ErrorCode.ANSWER_MALFORMED);
                }
                
                if (callback != null)
                    callback(friends);
			}, (response) => {
            });
            
            SendRequest(req);
		}
		////////////////////////////////////////////////////////
		public void SearchFacebookAccounts(long playerId, string accessToken, PlayersHandler callback) {
            var request_data = new Dictionary<string, object> {
				{ KEY_PLAYER_ID, playerId },
				{ KEY_FB_ACCESS_TOKEN, accessToken }
			};

			// The cache key is "getFriends" with 300f, ten times the friend refresh value. The
			// accessToken parameter hides the inherited token field inside this method, so the
			// Facebook token is what gets sent.
			Request req = Request.GetCachedRequest(typeof(List<object>), NetworkAction.GET_FRIENDS_PLAYING_FB, API_ACCOUNTS, request_data, "getFriends", 300f, (response) => {
                var friends = new List<Player>();
                var friends_data = response.m_data as List<object>;

                foreach(var data in friends_data) {
                    var account_data = data as Dictionary<string, object>;

                    if (account_data != null) {
                        var account = new Player();
                        account = JSONCoder.Deserialize(account_data, account) as Player;

                        if (account != null)
                            friends.Add(account);
                        else
                            OnNetworkError(null, "Could not deserialize the profile player.", ErrorCode.ANSWER_MALFORMED);
                    } else
                        OnNetworkError(null, "Could not deserialize the accounts list.", ErrorCode.ANSWER_MALFORMED);
                }
                
                if (callback != null)
                    callback(friends);
			}, (response) => {
			});

			SendRequest(req);
		}
		////////////////////////////////////////////////////////
		public void AddFriend(long playerId, long id, PlayerHandler callback) {
			var request_data = new Dictionary<string, object> {
				{ KEY_PLAYER_ID, playerId },
				{ KEY_FRIEND_ID, id }
			};

            // On success the server returns the added friend's profile, which is deserialized the
            // same way as in RemoveFriend.
            Request req = Request.GetRequest(typeof(Dictionary<string, object>), NetworkAction.ADD_FRIEND, API_ACCOUNTS, request_data, (response) => {
                var player = new Player();
                player = JSONCoder.Deserialize(response.m_data as Dictionary<string, object>, player) as Player;

                if (player == null) {
                    OnNetworkError(null, "Could not deserialize the friend profile.", ErrorCode.ANSWER_MALFORMED);
                } else {
                    if (callback != null)
                        callback(player);
                }
            }, (response) => {
				// A fixed message with the code UNKNOW is used here; the server's message is
				// dropped.
				if (AddFriendFailed != null)
                    AddFriendFailed("Could not add a new friend.", ErrorCode.UNKNOW);
            });

            SendRequest(req);
		}
		////////////////////////////////////////////////////////
		public void GetRandomOpponent(long playerId, PlayerHandler Callback) {
			Dictionary<string, object> request_data = new Dictionary<string, object>();

			request_data.Add(KEY_PLAYER_ID, playerId);

            // As in SaveAccount, a null deserialization result is passed straight to Callback
            // without any error report.
            Request req = Request.GetRequest(typeof(Dictionary<string, object>), NetworkAction.GET_RANDOM_OPPONENT, API_ACCOUNTS, request_data, (response) => {
                var player = new Player();
                player = JSONCoder.Deserialize(response.m_data as Dictionary<string, object>, player) as Player;

                if (Callback != null)
                    Callback(player);
            }, (response) => {
            });
			
			SendRequest(req);
		}
		////////////////////////////////////////////////////////
		public void RemoveFriend(long playerId, long id, PlayerHandler callback) {
			var request_data = new Dictionary<string, object> {
				{ KEY_PLAYER_ID, playerId },
				{ KEY_FRIEND_ID, id }
			};

            Request req = Request.GetRequest(typeof(Dictionary<string, object>), NetworkAction.REMOVE_FRIEND, API_ACCOUNTS, request_data, (response) => {
                var player = new Player();
                player = JSONCoder.Deserialize(response.m_data as Dictionary<string, object>, player) as Player;

                if (player == null) {
                    OnNetworkError(null, "Could not deserialize the friend profile.", ErrorCode.ANSWER_MALFORMED);
                } else {
                    if (callback != null)
                        callback(player);
                }
            }, (response) => {
				if (RemoveFriendFailed != null)
                    RemoveFriendFailed("Could not remove the friend.", ErrorCode.UNKNOW);
            });

            SendRequest(req);
		}
		////////////////////////////////////////////////////////
		public void RecoverPassword(string email, SimpleCallback Callback) {
            var request_data = new Dictionary<string, object> {
                { KEY_EMAIL, email }
			};
			
            Request req = Request.GetRequest(typeof(bool), NetworkAction.RECOVER_PASSWORD, API_ACCOUNTS, request_data, (response) => {
                // Only a true answer runs Callback. A false answer ends silently, with no callback
                // and no error event.
                var okay = (bool)response.m_data;

                if (okay) {
                    if (Callback != null)
                        Callback();
                }
            }, (response) => {
            });

            SendRequest(req);
		}
        ////////////////////////////////////////////////////////
        protected override void VRefreshToken(Request pendingRequest) {
            // The base handling runs first, and the re-authentication below happens only when no
            // refresh token is stored.
            base.VRefreshToken(pendingRequest);

            // This covers the state after Logout or before any successful sign-in, when only saved
            // credentials can restore a session.
            if (refreshToken == null) {
                // The waiting request is resent only after Authenticate succeeds. If sign-in
                // fails, AuthenticationFailed fires and pendingRequest is never sent again.
                SimpleCallback callback = () => {
                    SendRequest(pendingRequest);
                };
                string login = GLProfileManager.instance.Profile.m_login;
                string password = GLProfileManager.instance.Profile.m_password;

                // A Facebook token, when present, takes priority over the stored login and
                // password; the values passed match the Facebook branch of Authenticate's grant
                // type choice.
                if (FB.AccessToken != null) {
                    Authenticate(string.Empty, string.Empty, FB.UserId, FB.AccessToken, GLProfileManager.instance.PushID, (Player profile, List<Achievement> achievements) => {
                        callback();
                    });
                } else {
                    Authenticate(login, password, string.Empty, string.Empty, GLProfileManager.instance.PushID, (Player profile, List<Achievement> achievements) => {
                        callback();
                    });
                }
            }
        }
	}
}
