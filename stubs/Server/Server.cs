// Stand-in for the game server: an HttpListener on 127.0.0.1 speaking the client's wire protocol.
// A POST to /aitf/dispatch (accounts) or /citf/dispatch (challenges, playlists, leaderboards)
// carries the form fields `request` (JSON: action, data, syncNumber...), `access_token` and the
// OAuth fields; the answer is {messageType, message, what, syncNumber, data}, data being the
// ErrorCode number on an error. State lives in memory (optionally mirrored to a file, tokens
// excepted). Runs as a console program or in-process (tests).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace QuizServer
{
    public partial class Server
    {
        private const string ACCOUNTS_PATH = "/aitf/dispatch";
        private const string CHALLENGES_PATH = "/citf/dispatch";
        private const string PLAYLISTS_PATH = "/playlists/";

        private static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// Actions answered without an access token (save_account too, for a new account).
        private static readonly HashSet<string> s_public = new HashSet<string> { "authenticate", "refresh_token", "account_exists", "retrieve_password", "get_playlists", "load_playlist" };

        private readonly object m_lock = new object();
        private readonly string m_stateFile;
        private readonly string m_dataPath;
        private readonly State m_state;
        private readonly Dictionary<string, long> m_accessTokens = new Dictionary<string, long>();
        private readonly Dictionary<string, long> m_refreshTokens = new Dictionary<string, long>();
        private readonly Dictionary<string, Func<Call, JsonNode>> m_accountsActions;
        private readonly Dictionary<string, Func<Call, JsonNode>> m_challengesActions;
        private HttpListener m_listener;
        private Thread m_thread;

        public int Port { get; private set; }

        public Server() : this(null)
        {
        }

        /// <summary>
        /// With a state file, the accounts, challenges and pack versions are read from it and
        /// written to it after each request, so they outlive a restart of the program.
        /// </summary>
        public Server(string stateFile)
        {
            m_stateFile = stateFile;
            m_dataPath = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "Data");
            m_state = stateFile != null && File.Exists(stateFile) ? JsonSerializer.Deserialize<State>(File.ReadAllText(stateFile), s_json) : new State();
            LoadAchievements();
            LoadPacks();

            m_accountsActions = new Dictionary<string, Func<Call, JsonNode>>
            {
                { "authenticate", Authenticate },
                { "refresh_token", RefreshToken },
                { "save_account", SaveAccount },
                { "account_exists", AccountExists },
                { "search_people", SearchPeople },
                { "get_friends", GetFriends },
                { "add_friend", AddFriend },
                { "remove_friend", RemoveFriend },
                { "retrieve_password", RetrievePassword },
                { "erase_account", EraseAccount },
                { "get_friends_playing_fb", GetFriendsPlayingFb },
                { "get_random_opponent", GetRandomOpponent },
            };
            m_challengesActions = new Dictionary<string, Func<Call, JsonNode>>
            {
                { "refresh_token", RefreshToken },
                { "save_challenge", SaveChallenge },
                { "finish_round", FinishRound },
                { "refresh_data", RefreshData },
                { "enter_challenge", EnterChallenge },
                { "poke", Poke },
                { "send_taunt", SendTaunt },
                { "concede_challenge", ConcedeChallenge },
                { "get_playlists", GetPlaylists },
                { "load_playlist", LoadPlaylist },
                { "get_top_score_all_time", TopScoreAllTime },
                { "get_top_playlist_all_time", TopPlaylistAllTime },
                { "get_top_score_periodical", TopScorePeriodical },
                { "get_top_victories_periodical", TopVictoriesPeriodical },
                { "get_top_defeats_periodical", TopDefeatsPeriodical },
                { "get_top_amount_periodical", TopAmountPeriodical },
            };
        }

        public static void Main(string[] args)
        {
            string portSetting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("QUIZ_SERVER_PORT");
            int port = string.IsNullOrEmpty(portSetting) ? 5080 : int.Parse(portSetting);
            string stateFile = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("QUIZ_SERVER_STATE");

            Server server = new Server(string.IsNullOrEmpty(stateFile) ? null : stateFile);
            server.Start(port);
            Console.WriteLine("Quiz server stand-in listening on http://127.0.0.1:" + port + "/ (Ctrl+C stops it)");

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
        }

        /// <summary>
        /// A port nobody listens on now.
        /// </summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Start(int port)
        {
            Port = port;
            m_listener = new HttpListener();
            m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_listener.Start();
            HttpListener listener = m_listener;
            m_thread = new Thread(() => Listen(listener));
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        /// <summary>
        /// Stops listening. The tokens are forgotten, as by a restarted server; a later Start
        /// serves the same accounts and challenges.
        /// </summary>
        public void Stop()
        {
            m_listener.Close();
            m_thread.Join();
            lock (m_lock)
            {
                m_accessTokens.Clear();
                m_refreshTokens.Clear();
            }
        }

        /// <summary>
        /// Forgets the access tokens but keeps the refresh tokens, as when access tokens expire.
        /// </summary>
        public void ExpireAccessTokens()
        {
            lock (m_lock)
            {
                m_accessTokens.Clear();
            }
        }

        private void Listen(HttpListener listener)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                lock (m_lock)
                {
                    try
                    {
                        Handle(context);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        // Stop may have closed the listener mid-request, disposing the response.
                        context.Response.Abort();
                    }
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;

            if (request.HttpMethod == "GET" && path.StartsWith(PLAYLISTS_PATH) && path.EndsWith(".zip"))
            {
                byte[] zip = ZipPack(path.Substring(PLAYLISTS_PATH.Length, path.Length - PLAYLISTS_PATH.Length - ".zip".Length));
                Answer(context, zip == null ? 404 : 200, "application/zip", zip ?? new byte[0]);
            }
            else if (request.HttpMethod == "POST" && (path == ACCOUNTS_PATH || path == CHALLENGES_PATH))
            {
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                JsonObject answer = Dispatch(path == ACCOUNTS_PATH ? m_accountsActions : m_challengesActions, ParseForm(body));
                Answer(context, 200, "application/json", Encoding.UTF8.GetBytes(answer.ToJsonString(s_json)));
                Save();
            }
            else
            {
                Answer(context, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
            }
        }

        private JsonObject Dispatch(Dictionary<string, Func<Call, JsonNode>> actions, Dictionary<string, string> form)
        {
            string text;
            JsonObject request = form.TryGetValue("request", out text) ? JsonNode.Parse(text) as JsonObject : null;
            Call call = new Call();
            call.m_form = form;
            call.m_action = request != null ? Str(request["action"]) : string.Empty;
            call.m_data = request != null ? request["data"] as JsonObject : null;
            if (call.m_data == null)
                call.m_data = new JsonObject();

            JsonObject answer = new JsonObject
            {
                ["messageType"] = "success",
                ["message"] = string.Empty,
                ["what"] = call.m_action,
                ["syncNumber"] = request != null && request["syncNumber"] != null ? request["syncNumber"].DeepClone() : -1,
                ["data"] = null
            };

            try
            {
                Func<Call, JsonNode> action;
                if (!actions.TryGetValue(call.m_action, out action))
                    throw new Fault(ErrorCodes.ACTION_NOT_PROVIDED, "Unknown action '" + call.m_action + "' here.");

                long playerId;
                if (form.TryGetValue("access_token", out text) && m_accessTokens.TryGetValue(text, out playerId))
                    call.m_account = FindAccount(playerId);

                if (call.m_account == null && !s_public.Contains(call.m_action) && !(call.m_action == "save_account" && call.Long("id") == 0))
                    throw new Fault(ErrorCodes.RESOURCE_UNAUTHORIZED, "Unknown or expired access token.");

                answer["data"] = action(call);
                answer["message"] = call.m_action + " done.";
                Console.WriteLine(call.m_action + ": success");
            }
            catch (Fault fault)
            {
                answer["messageType"] = "error";
                answer["message"] = fault.Message;
                answer["data"] = fault.m_code;
                Console.WriteLine(call.m_action + ": error " + fault.m_code + " " + fault.Message);
            }
            return answer;
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int equal = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(equal < 0 ? pair : pair.Substring(0, equal));
                form[key] = equal < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(equal + 1));
            }
            return form;
        }

        private static void Answer(HttpListenerContext context, int status, string contentType, byte[] content)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = content.Length;
            context.Response.OutputStream.Write(content, 0, content.Length);
            context.Response.Close();
        }

        private void Save()
        {
            if (m_stateFile != null)
                File.WriteAllText(m_stateFile, JsonSerializer.Serialize(m_state, s_json));
        }

        private string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// A date as the client's Date reads it (Symfony's DateTime form).
        /// </summary>
        private static JsonObject Date(DateTime time)
        {
            return new JsonObject
            {
                ["date"] = time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
                ["timezone_type"] = 3,
                ["timezone"] = TimeZoneInfo.Local.Id
            };
        }

        private static long Num(JsonNode node)
        {
            return node == null ? 0 : (long)decimal.Parse(node.ToJsonString(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static bool Bool(JsonNode node)
        {
            return node != null && node.GetValueKind() == JsonValueKind.True;
        }

        private static string Str(JsonNode node)
        {
            if (node == null)
                return string.Empty;
            return node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
        }

        /// <summary>
        /// One request: its action, data, form fields and the account of its access token.
        /// </summary>
        private class Call
        {
            public string m_action;
            public JsonObject m_data;
            public Dictionary<string, string> m_form;
            public Account m_account;

            public string Str(string key)
            {
                return Server.Str(m_data[key]);
            }

            public long Long(string key)
            {
                return Num(m_data[key]);
            }

            public bool Bool(string key)
            {
                return Server.Bool(m_data[key]);
            }

            public string Form(string key)
            {
                string value;
                return m_form.TryGetValue(key, out value) ? value : string.Empty;
            }
        }

        private class Fault : Exception
        {
            public readonly int m_code;

            public Fault(int code, string message) : base(message)
            {
                m_code = code;
            }
        }

        /// <summary>
        /// The numbers of the client's ErrorCode that the server answers with.
        /// </summary>
        private static class ErrorCodes
        {
            public const int ACTION_NOT_ALLOWED = 10;
            public const int ACTION_NOT_PROVIDED = 11;
            public const int CHALLENGE_NOT_FOUND = 20;
            public const int CHALLENGE_NO_OPPONENT_PROVIDED = 22;
            public const int CHALLENGE_FINISHED = 23;
            public const int CHALLENGE_NOT_USER_TURN = 24;
            public const int CHALLENGE_CHALLENGE_YOURSELF = 25;
            public const int CHALLENGE_PLAYLIST_NOT_FOUND = 27;
            public const int CHALLENGE_PLAYER_NOT_IN_CHALLENGE = 30;
            public const int ACCOUNT_NICKNAME_REQUIRED = 530;
            public const int ACCOUNT_EMAIL_REQUIRED = 531;
            public const int ACCOUNT_NICKNAME_USED = 532;
            public const int ACCOUNT_EMAIL_USED = 533;
            public const int ACCOUNT_PASSWORD_LOGIN_INVALID = 534;
            public const int ACCOUNT_PLAYER_NOT_FOUND = 535;
            public const int ACCOUNT_PLAYER_ALREADY_FRIEND = 536;
            public const int ACCOUNT_PASSWORD_REQUIRED = 537;
            public const int ACCOUNT_OAUTH_GRANT_TYPE_INVALID = 539;
            public const int ACCOUNT_FB_SESSION_ERROR = 540;
            public const int ACCOUNT_PLAYER_NOT_FOUND_WITH_EMAIL = 541;
            public const int ACCOUNT_NO_RANDOM_OPPONENT_FOUND = 542;
            public const int ACCOUNT_FACEBOOK_ID_ALREADY_EXISTS = 543;
            public const int RESOURCE_UNAUTHORIZED = 401;
        }
    }

    /// <summary>
    /// Everything the server keeps but the tokens.
    /// </summary>
    internal class State
    {
        public long m_nextAccountId = 1;
        public long m_nextChallengeId = 1;
        public int m_nextRoundId = 1;
        public List<Account> m_accounts = new List<Account>();
        public List<StoredChallenge> m_challenges = new List<StoredChallenge>();
        public Dictionary<string, int> m_packVersions = new Dictionary<string, int>();
    }
}
