// Stand-in for the game server: the accounts actions (sign-in and tokens, accounts, friends),
// the players' stats and the achievements they unlock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace QuizServer
{
    public partial class Server
    {
        private static readonly Random s_random = new Random();

        private JsonArray m_catalogue;

        private void LoadAchievements()
        {
            m_catalogue = JsonNode.Parse(File.ReadAllText(Path.Combine(m_dataPath, "achievements.json"))).AsArray();
        }

        private Account FindAccount(long id)
        {
            return m_state.m_accounts.Find(a => a.m_id == id);
        }

        /// <summary>
        /// grant_type password: login and password; client_credentials: a Facebook id and token.
        /// The profile's lastLogin is the previous sign-in.
        /// </summary>
        private JsonNode Authenticate(Call call)
        {
            Account account;
            string grantType = call.Form("grant_type");
            if (grantType == "client_credentials")
            {
                string facebookId = call.Str("facebookId");
                if (call.Str("fbAccessToken") == string.Empty)
                    throw new Fault(ErrorCodes.ACCOUNT_FB_SESSION_ERROR, "No Facebook session.");
                account = m_state.m_accounts.Find(a => a.m_facebookId != string.Empty && a.m_facebookId == facebookId);
                if (account == null)
                    throw new Fault(ErrorCodes.ACCOUNT_PLAYER_NOT_FOUND, "No account is linked to this Facebook id.");
            }
            else if (grantType == "password")
            {
                string login = call.Str("login");
                string password = call.Str("password");
                account = m_state.m_accounts.Find(a => string.Equals(a.m_login, login, StringComparison.OrdinalIgnoreCase) && a.m_password == password);
                if (account == null)
                    throw new Fault(ErrorCodes.ACCOUNT_PASSWORD_LOGIN_INVALID, "Wrong login or password.");
            }
            else
            {
                throw new Fault(ErrorCodes.ACCOUNT_OAUTH_GRANT_TYPE_INVALID, "Unknown grant_type '" + grantType + "'.");
            }

            JsonObject result = new JsonObject
            {
                ["profile"] = Profile(account, true),
                ["achievements"] = m_catalogue.DeepClone()
            };
            account.m_lastLogin = DateTime.Now;
            return AddTokens(result, account);
        }

        private JsonNode RefreshToken(Call call)
        {
            long playerId;
            string token = call.Form("refresh_token");
            if (!m_refreshTokens.TryGetValue(token, out playerId) || FindAccount(playerId) == null)
                throw new Fault(ErrorCodes.RESOURCE_UNAUTHORIZED, "Unknown refresh token.");
            m_refreshTokens.Remove(token);
            return AddTokens(new JsonObject(), FindAccount(playerId));
        }

        private JsonObject AddTokens(JsonObject result, Account account)
        {
            string accessToken = NewToken();
            string refreshToken = NewToken();
            m_accessTokens[accessToken] = account.m_id;
            m_refreshTokens[refreshToken] = account.m_id;
            result["accessToken"] = accessToken;
            result["refreshToken"] = refreshToken;
            return result;
        }

        /// <summary>
        /// id 0 creates the account (a Facebook one needs only its login); another id updates the
        /// signed-in player's, an empty field keeping its value.
        /// </summary>
        private JsonNode SaveAccount(Call call)
        {
            long id = call.Long("id");
            string login = call.Str("login");
            string email = call.Str("email");
            string password = call.Str("password");
            string facebookId = call.Str("facebookId");
            Account account;

            if (id == 0)
            {
                if (login == string.Empty)
                    throw new Fault(ErrorCodes.ACCOUNT_NICKNAME_REQUIRED, "A login is required.");
                if (facebookId == string.Empty && email == string.Empty)
                    throw new Fault(ErrorCodes.ACCOUNT_EMAIL_REQUIRED, "An email is required.");
                if (facebookId == string.Empty && password == string.Empty)
                    throw new Fault(ErrorCodes.ACCOUNT_PASSWORD_REQUIRED, "A password is required.");
                if (facebookId != string.Empty && m_state.m_accounts.Exists(a => a.m_facebookId == facebookId))
                    throw new Fault(ErrorCodes.ACCOUNT_FACEBOOK_ID_ALREADY_EXISTS, "This Facebook id has an account already.");
                CheckUnique(null, login, email);

                account = new Account();
                account.m_id = m_state.m_nextAccountId++;
                account.m_login = login;
                account.m_email = email;
                account.m_password = password;
                account.m_facebookId = facebookId;
                account.m_notify = call.Bool("notify");
                account.m_lastLogin = DateTime.Now;
                m_state.m_accounts.Add(account);
            }
            else
            {
                account = call.m_account;
                if (account.m_id != id)
                    throw new Fault(ErrorCodes.ACTION_NOT_ALLOWED, "Only the signed-in player's account can be changed.");
                CheckUnique(account, login, email);

                if (login != string.Empty)
                    account.m_login = login;
                if (email != string.Empty)
                    account.m_email = email;
                if (password != string.Empty)
                    account.m_password = password;
                if (facebookId != string.Empty)
                    account.m_facebookId = facebookId;
                account.m_notify = call.Bool("notify");
            }
            return Profile(account, true);
        }

        private void CheckUnique(Account account, string login, string email)
        {
            if (login != string.Empty && m_state.m_accounts.Exists(a => a != account && string.Equals(a.m_login, login, StringComparison.OrdinalIgnoreCase)))
                throw new Fault(ErrorCodes.ACCOUNT_NICKNAME_USED, "The login " + login + " is taken.");
            if (email != string.Empty && m_state.m_accounts.Exists(a => a != account && string.Equals(a.m_email, email, StringComparison.OrdinalIgnoreCase)))
                throw new Fault(ErrorCodes.ACCOUNT_EMAIL_USED, "The email " + email + " is taken.");
        }

        private JsonNode AccountExists(Call call)
        {
            string facebookId = call.Str("facebookId");
            return facebookId != string.Empty && m_state.m_accounts.Exists(a => a.m_facebookId == facebookId);
        }

        private JsonNode SearchPeople(Call call)
        {
            string keyword = call.Str("login");
            return Profiles(m_state.m_accounts.Where(a => a != call.m_account && a.m_login.Contains(keyword, StringComparison.OrdinalIgnoreCase)));
        }

        private JsonNode GetFriends(Call call)
        {
            return Profiles(call.m_account.m_friends.Select(FindAccount).Where(a => a != null));
        }

        private JsonNode AddFriend(Call call)
        {
            Account friend = FindAccount(call.Long("friendId"));
            if (friend == null || friend == call.m_account)
                throw new Fault(ErrorCodes.ACCOUNT_PLAYER_NOT_FOUND, "No such player.");
            if (call.m_account.m_friends.Contains(friend.m_id))
                throw new Fault(ErrorCodes.ACCOUNT_PLAYER_ALREADY_FRIEND, friend.m_login + " is a friend already.");
            call.m_account.m_friends.Add(friend.m_id);
            return Profile(friend, false);
        }

        private JsonNode RemoveFriend(Call call)
        {
            Account friend = FindAccount(call.Long("friendId"));
            if (friend == null || !call.m_account.m_friends.Contains(friend.m_id))
                throw new Fault(ErrorCodes.ACCOUNT_PLAYER_NOT_FOUND, "No such friend.");
            call.m_account.m_friends.Remove(friend.m_id);
            return Profile(friend, false);
        }

        private JsonNode RetrievePassword(Call call)
        {
            string email = call.Str("email");
            Account account = m_state.m_accounts.Find(a => a.m_email != string.Empty && string.Equals(a.m_email, email, StringComparison.OrdinalIgnoreCase));
            if (account == null)
                throw new Fault(ErrorCodes.ACCOUNT_PLAYER_NOT_FOUND_WITH_EMAIL, "No account has the email " + email + ".");
            Console.WriteLine("(mail to " + account.m_email + ": the password of " + account.m_login + ")");
            return true;
        }

        /// <summary>
        /// The account goes with its tokens, its place in friends lists and its challenges.
        /// </summary>
        private JsonNode EraseAccount(Call call)
        {
            long id = call.m_account.m_id;
            m_state.m_accounts.Remove(call.m_account);
            foreach (Account account in m_state.m_accounts)
                account.m_friends.Remove(id);
            m_state.m_challenges.RemoveAll(c => c.m_player1 == id || c.m_player2 == id);
            foreach (string token in m_accessTokens.Where(t => t.Value == id).Select(t => t.Key).ToList())
                m_accessTokens.Remove(token);
            foreach (string token in m_refreshTokens.Where(t => t.Value == id).Select(t => t.Key).ToList())
                m_refreshTokens.Remove(token);
            return true;
        }

        private JsonNode GetFriendsPlayingFb(Call call)
        {
            return Profiles(m_state.m_accounts.Where(a => a != call.m_account && a.m_facebookId != string.Empty));
        }

        /// <summary>
        /// Another player with no unfinished challenge against this one.
        /// </summary>
        private JsonNode GetRandomOpponent(Call call)
        {
            long id = call.m_account.m_id;
            List<Account> candidates = m_state.m_accounts.FindAll(a => a.m_id != id &&
                !m_state.m_challenges.Exists(c => !Bool(c.m_json["ended"]) && c.Involves(id) && c.Involves(a.m_id)));
            if (candidates.Count == 0)
                throw new Fault(ErrorCodes.ACCOUNT_NO_RANDOM_OPPONENT_FOUND, "No opponent available.");
            return Profile(candidates[s_random.Next(candidates.Count)], false);
        }

        /// <summary>
        /// A player as the client's Player reads it; one's own profile has the email, password,
        /// friends and the achievements already announced.
        /// </summary>
        private JsonObject Profile(Account account, bool own)
        {
            JsonObject profile = Stats(account);
            profile["id"] = account.m_id;
            profile["login"] = account.m_login;
            profile["facebookId"] = account.m_facebookId;
            profile["fbName"] = string.Empty;
            profile["notify"] = account.m_notify;
            profile["lastLogin"] = Date(account.m_lastLogin);
            profile["avatar"] = new JsonObject { ["sprite"] = AvatarSprite(account) };
            if (own)
            {
                profile["email"] = account.m_email;
                profile["password"] = account.m_password;
                profile["friends"] = Profiles(account.m_friends.Select(FindAccount).Where(a => a != null));
                profile["achievements"] = new JsonArray(account.m_achievements.Where(a => !account.m_newAchievements.Contains(a)).Select(a => (JsonNode)AchievementOf(a, true)).ToArray());
            }
            return profile;
        }

        private JsonArray Profiles(IEnumerable<Account> accounts)
        {
            return new JsonArray(accounts.Select(a => (JsonNode)Profile(a, false)).ToArray());
        }

        /// <summary>
        /// The stats as finish_round and refresh_data give them (GLProfileManager.RefreshStats).
        /// </summary>
        private JsonObject Stats(Account account)
        {
            return new JsonObject
            {
                ["nbOfGamesWon"] = account.m_won,
                ["nbOfGamesLost"] = account.m_lost,
                ["nbOfGamesDraw"] = account.m_draw,
                ["nbOfWinningStreak"] = account.m_winStreak,
                ["nbOfLosingStreak"] = account.m_loseStreak,
                ["highscore"] = account.m_highscore,
                ["avatar"] = AvatarSprite(account)
            };
        }

        /// <summary>
        /// The sprite of the highest avatar level unlocked (type 0, param = level).
        /// </summary>
        private string AvatarSprite(Account account)
        {
            int level = -1;
            foreach (JsonNode entry in m_catalogue)
            {
                if (Num(entry["type"]) == 0 && account.m_achievements.Contains((int)Num(entry["id"])))
                    level = Math.Max(level, int.Parse(Str(entry["param"])));
            }
            return level < 0 ? "avatar-egg" : "avatar-" + level;
        }

        /// <summary>
        /// Unlocks every catalogue entry whose amount the player's number for its type reached:
        /// 0 victories, 1 games played, 2 winning streak, 3 losing streak, 4 taunts sent.
        /// </summary>
        private void CheckAchievements(Account account)
        {
            if (account == null)
                return;
            foreach (JsonNode entry in m_catalogue)
            {
                int id = (int)Num(entry["id"]);
                long[] numbers = { account.m_won, account.m_won + account.m_lost + account.m_draw, account.m_winStreak, account.m_loseStreak, account.m_taunts };
                if (!account.m_achievements.Contains(id) && numbers[Num(entry["type"])] >= Num(entry["amount"]))
                {
                    account.m_achievements.Add(id);
                    account.m_newAchievements.Add(id);
                }
            }
        }

        /// <summary>
        /// The achievements unlocked since last asked, each given once, not yet shown.
        /// </summary>
        private JsonArray TakeNewAchievements(Account account)
        {
            CheckAchievements(account);
            JsonArray result = new JsonArray(account.m_newAchievements.Select(a => (JsonNode)AchievementOf(a, false)).ToArray());
            account.m_newAchievements.Clear();
            return result;
        }

        private JsonObject AchievementOf(int id, bool showed)
        {
            JsonObject achievement = m_catalogue.First(e => Num(e["id"]) == id).DeepClone().AsObject();
            achievement["showed"] = showed;
            return achievement;
        }
    }

    internal class Account
    {
        public long m_id;
        public string m_login = string.Empty;
        public string m_email = string.Empty;
        public string m_password = string.Empty;
        public string m_facebookId = string.Empty;
        public bool m_notify;
        public DateTime m_lastLogin;
        public int m_won;
        public int m_lost;
        public int m_draw;
        public int m_winStreak;
        public int m_loseStreak;
        public int m_highscore;
        public int m_taunts;
        public List<long> m_friends = new List<long>();
        public List<int> m_achievements = new List<int>();
        public List<int> m_newAchievements = new List<int>();
    }
}
