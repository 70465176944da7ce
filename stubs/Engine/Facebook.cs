// Stand-in for the Facebook SDK for Unity (v6 shapes): FB, FBResult, namespace Facebook
// (InitDelegate, HideUnityDelegate, FacebookDelegate, HttpMethod) and Facebook.MiniJSON.
// Init answers at once; Login signs in the user named by FB_USER_ID and FB_ACCESS_TOKEN, or
// answers an error without them; AppRequest and Feed are written to the console and answered.
using System;
using System.Collections.Generic;

namespace Facebook
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return global::MiniJSON.Json.Deserialize(json);
        }

        public static string Serialize(object obj)
        {
            return global::MiniJSON.Json.Serialize(obj);
        }
    }
}

public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }

    /// <summary>
    /// Null when the call succeeded.
    /// </summary>
    public string Error { get; private set; }
}

public static class FB
{
    public static bool IsInitialized { get; private set; }

    public static bool IsLoggedIn { get; private set; }

    /// <summary>
    /// Null while logged out.
    /// </summary>
    public static string UserId { get; private set; }

    /// <summary>
    /// Null while logged out.
    /// </summary>
    public static string AccessToken { get; private set; }

    public static void Init(Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity = null)
    {
        IsInitialized = true;
        if (onInitComplete != null)
            onInitComplete();
    }

    /// <summary>
    /// scope is ignored here: no permissions are asked for, unlike the real SDK's login dialog.
    /// </summary>
    public static void Login(string scope = "", Facebook.FacebookDelegate callback = null)
    {
        string userId = Environment.GetEnvironmentVariable("FB_USER_ID");
        string accessToken = Environment.GetEnvironmentVariable("FB_ACCESS_TOKEN");
        FBResult result;
        if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(accessToken))
        {
            result = new FBResult(Json(new Dictionary<string, object> { { "is_logged_in", false } }), "Login cancelled: no Facebook user is set (FB_USER_ID, FB_ACCESS_TOKEN).");
        }
        else
        {
            UserId = userId;
            AccessToken = accessToken;
            IsLoggedIn = true;
            result = new FBResult(Json(new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", userId }, { "access_token", accessToken } }));
        }
        if (callback != null)
            callback(result);
    }

    public static void Logout()
    {
        UserId = null;
        AccessToken = null;
        IsLoggedIn = false;
    }

    /// <summary>
    /// Knows only the signed-in user's id: "/me" answers {"id": UserId}, anything else an error.
    /// </summary>
    public static void API(string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback = null)
    {
        // method is ignored, so a POST or DELETE on /me answers like a GET.
        FBResult result;
        if (IsLoggedIn && query.StartsWith("/me"))
            result = new FBResult(Json(new Dictionary<string, object> { { "id", UserId } }));
        else
            result = new FBResult(string.Empty, IsLoggedIn ? "Unknown query " + query : "Not logged in.");
        if (callback != null)
            callback(result);
    }

    public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", Facebook.FacebookDelegate callback = null)
    {
        // to, filters and excludeIds are ignored, and the answer always holds request "0" with no
        // recipients.
        Console.WriteLine("FB.AppRequest message=\"" + message + "\" title=\"" + title + "\" data=\"" + data + "\" maxRecipients=" + maxRecipients);
        if (callback != null)
            callback(new FBResult(Json(new Dictionary<string, object> { { "request", "0" }, { "to", new List<object>() } })));
    }

    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, Facebook.FacebookDelegate callback = null)
    {
        Console.WriteLine("FB.Feed link=\"" + link + "\" linkName=\"" + linkName + "\" linkDescription=\"" + linkDescription + "\" picture=\"" + picture + "\"");
        if (callback != null)
            callback(new FBResult(Json(new Dictionary<string, object> { { "id", UserId + "_0" } })));
    }

    private static string Json(Dictionary<string, object> table)
    {
        return global::MiniJSON.Json.Serialize(table);
    }
}
