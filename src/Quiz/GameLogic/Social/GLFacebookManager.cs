/*
 * Wraps the Facebook SDK behind one scene component that other game code reaches through the
 * static instance. Login runs the SDK initialisation first when needed, then the login dialog, and
 * delivers the user id and access token through a single stored callback. Each asynchronous step
 * raises a loading event, and its completion raises a loading-ended event. VUpdate watches a
 * shared flag and timer and raises an error event if a step runs too long. Score sharing logs the
 * user in first when needed, then posts a localized feed story chosen by the challenge outcome.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SOLLETRO;
using SOLLETRO.Localization;

namespace Quiz.GameLogic.Social
{
    public class GLFacebookManager : GameBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so it is null until a component has awoken and then refers to
        /// whichever instance awoke last.
        /// </summary>
        public static GLFacebookManager instance;

        public delegate void FacebookConnectedDelegate(string facebookId, string fbAccessToken);

        public const int ERROR_LOGIN = 0;

        public delegate void FacebookLoadingHandler(string action);

        public delegate void FacebookErrorHandler(string message, int errorCode);

        public delegate void FacebookLoadingEndedHandler(string action);

        public event FacebookLoadingHandler FacebookLoading;

        public event FacebookErrorHandler FacebookError;

        public event FacebookLoadingEndedHandler FacebookLoadingEnded;

        const string SCOPES = "email,publish_actions,user_friends";

        private const string ACTION_LOGIN = "fb_login";
        private const string ACTION_INIT = "fb_initializing";
        /// <summary>
        /// Seconds of accumulated frame time a loading step may take before VUpdate reports a
        /// timeout.
        /// </summary>
        private const float LOADING_TIMEOUT = 10f;

        /// <summary>
        /// Holds the caller's callback across the asynchronous init and login round trip, so only
        /// one pending login callback is kept at a time.
        /// </summary>
        FacebookConnectedDelegate m_awaitingCallback;

        private string m_accessToken;
        private float m_loadingTimer;
        private bool m_isLoading;

        public string UserId { get { return FB.UserId; } }

        public string AccessToken { get { return FB.AccessToken; } }

        public bool LoggedIn { get { return FB.IsLoggedIn; } }

        internal void Awake()
        {
            instance = this;

            m_loadingTimer = 0f;
            m_isLoading = false;
        }

        internal override void VUpdate()
        {
            // The timer only advances while a step is loading: at 60 frames per second it passes
            // 10 after about 600 frames, and the next frame reports the timeout.
            if (m_isLoading)
            {
                if (m_loadingTimer < LOADING_TIMEOUT)
                {
                    m_loadingTimer += Time.deltaTime;
                }
                else
                {
                    // OnFacebookError clears the loading flag, so the timeout fires once per
                    // loading step rather than every frame.
                    OnFacebookError("Facebook timed out.", ErrorCode.REQUEST_TIMEOUT);
                }
            }
        }

        void Initialize(Facebook.InitDelegate Callback)
        {
            OnFacebookLoading(ACTION_INIT);
            FB.Init(Callback, null);
        }

        public void Login(FacebookConnectedDelegate Callback)
        {
            if (FB.IsInitialized)
            {
                m_awaitingCallback = Callback;

                if (!FB.IsLoggedIn)
                {
                    OnFacebookLoading(ACTION_LOGIN);
                    FB.Login(SCOPES, GetLoginInfosCallback);
                }
                else
                {
                    // Already logged in: the callback runs at once with the current id and token,
                    // and no loading events are raised.
                    m_awaitingCallback(FB.UserId, FB.AccessToken);
                }
            }
            else
            {
                m_awaitingCallback = Callback;
                // LoginInitCallback re-enters Login once initialisation reports back, so the same
                // callback then takes the initialised branch.
                Initialize(LoginInitCallback);
            }
        }

        void GetLoginInfos(FBResult result)
        {
            FB.API("/me?fields=id,first_name,email", Facebook.HttpMethod.GET, GetLoginInfosCallback);
        }

        void GetLoginInfosCallback(FBResult result)
        {
            // Loading is ended even when no callback is waiting, which stops the VUpdate timeout.
            OnFacebookLoadingEnded();

            if (m_awaitingCallback != null)
            {
                m_awaitingCallback(FB.UserId, FB.AccessToken);
                // Cleared after use so a later login result does not deliver to the same caller
                // twice.
                m_awaitingCallback = null;
            }
        }

        void LoginInitCallback()
        {
            OnFacebookLoadingEnded();
            Login(m_awaitingCallback);
        }

        public void Logout()
        {
            if (FB.IsInitialized)
            {
                FB.Logout();
            }
        }

        public void InviteFriends()
        {
            FB.AppRequest(
            message: "Viens jouer avec moi à Dans Ton Quiz !",
            filters: null,
            excludeIds: null,
            maxRecipients: 100,
            data: string.Empty,
            title: string.Empty,
            callback: InviteFriendsCallback);
        }

        public void InviteFriendsCallback(FBResult response)
        {
        }

        public void ShareScore(Challenge challenge)
        {
            if (!FB.IsLoggedIn)
            {
                // The wrapper ignores the id and token and only shares once login has delivered.
                Login
                (
                    delegate (string facebookId, string fbAccessToken)
                    {
                        Share(challenge);
                    }
                );
            }
            else
            {
                Share(challenge);
            }
        }

        private void Share(Challenge challenge)
        {
            string picture = "https://quiz.example/files/facebook/Facebook-share.png";
            string title = "global.facebook.share.defeat.title";
            string body = "global.facebook.share.defeat.body";
            string link = "https://quiz.example/share";

            // Defeat keys are the default, and a draw is checked before a win, so a drawn
            // challenge never uses the victory text.
            if (challenge.IsADraw())
            {
                title = "global.facebook.share.draw.title";
                body = "global.facebook.share.draw.body";
            }
            else if (challenge.DidIWin())
            {
                title = "global.facebook.share.victory.title";
                body = "global.facebook.share.victory.body";
            }

            // The strings above are localization keys, resolved here into display text before
            // being posted.
            string message = Localize.instance.ThatString(body);

            FB.Feed(
                string.Empty,
                link,
                Localize.instance.ThatString(title),
                string.Empty,
                message,
                picture,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                null,
                null);
        }

        public static Dictionary<string, string> DeserializeJSONProfile(string response)
        {
            try
            {
                // A response that is not a JSON object gives null here, and the TryGetValue call
                // below then throws, which the catch turns into a null result.
                var fbInfo = Facebook.MiniJSON.Json.Deserialize(response) as Dictionary<string, object>;
                var profile = new Dictionary<string, string>();

                object value = 0;
                // Only fields present in the response are copied, so the result may be empty. A
                // field that is not a string throws on the cast and also yields null.
                if (fbInfo.TryGetValue("first_name", out value))
                {
                    profile["first_name"] = (string)value;
                }
                if (fbInfo.TryGetValue("email", out value))
                {
                    profile["email"] = (string)value;
                }

                return profile;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void OnFacebookError(string message, int errorCode)
        {
            m_isLoading = false;
            // Parking the timer at the limit together with clearing the flag leaves no partial
            // count for the next loading step.
            m_loadingTimer = LOADING_TIMEOUT;

            if (FacebookError != null)
            {
                FacebookError(message, errorCode);
            }
        }

        private void OnFacebookLoading(string action)
        {
            m_isLoading = true;
            // Resetting to zero gives each new loading step a full timeout window.
            m_loadingTimer = 0;

            if (FacebookLoading != null)
            {
                FacebookLoading(action);
            }
        }

        private void OnFacebookLoadingEnded()
        {
            m_isLoading = false;
            m_loadingTimer = LOADING_TIMEOUT;

            if (FacebookLoadingEnded != null)
            {
                // Listeners receive null rather than the action name that started the loading.
                FacebookLoadingEnded(null);
            }
        }

    }
}
