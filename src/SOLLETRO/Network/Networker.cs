using System;
using System.Collections.Generic;
using UnityEngine;
using SOLLETRO.Utils;

namespace SOLLETRO.Network
{
    /// <summary>
    /// Sends Requests to the game server and hands back its Responses, polled each frame. A
    /// request is a POST to its m_api with the form fields "request" (its JSON, m_jsonFilters
    /// applied), "access_token" when signed in, and its m_addPostArgs. The tokens are shared by
    /// every instance: they all serve the one signed-in player.
    /// </summary>
    public class Networker : MonoBehaviour
    {
        protected const string OAUTH_CLIENT_ID = "quiz-mobile";
        protected const string OAUTH_CLIENT_SECRET = "quiz-mobile-secret";

        /// <summary>
        /// Seconds of real time a request may wait for its answer before REQUEST_TIMEOUT.
        /// </summary>
        private const double TIMEOUT = 20;

        private static string s_accessToken;
        private static string s_refreshToken;
        private static int s_syncNumber;

        private List<Request> m_bufferQueue = new List<Request>();
        private List<Sending> m_sendings = new List<Sending>();
        private Dictionary<string, Response> m_cache = new Dictionary<string, Response>();

        public event NetworkErrorHandler NetworkError;
        public event OperationStartedHandler OperationStarted;
        public event OperationEndedHandler OperationEnded;
        public event RequestHandler RequestSent;
        public event ResponseHandler ResponseReceived;

        protected string accessToken
        {
            get { return s_accessToken; }
            set { s_accessToken = value; }
        }

        protected string refreshToken
        {
            get { return s_refreshToken; }
            set { s_refreshToken = value; }
        }

        /// <summary>
        /// Buffered requests that could not reach the server, waiting for FlushBuffer.
        /// </summary>
        public List<Request> BufferQueue
        {
            get { return m_bufferQueue; }
            set { m_bufferQueue = value; }
        }

        /// <summary>
        /// Sends every buffered request again; those that still can't reach the server come back.
        /// </summary>
        public void FlushBuffer()
        {
            List<Request> queue = m_bufferQueue;
            m_bufferQueue = new List<Request>();
            foreach (Request request in queue)
                SendRequest(request);
        }

        public void ClearCache()
        {
            m_cache.Clear();
        }

        protected void AddToBuffer(Request request)
        {
            if (!m_bufferQueue.Contains(request))
                m_bufferQueue.Add(request);
        }

        protected void RemoveFromBuffer(Request request)
        {
            m_bufferQueue.Remove(request);
        }

        /// <summary>
        /// A cached request with a response younger than its lifetime is answered from it at once.
        /// </summary>
        protected void SendRequest(Request request)
        {
            Response cached;
            if (request.m_cached && m_cache.TryGetValue(request.m_cacheKey, out cached) && Time.realtimeSinceStartup - cached.m_time < request.m_cacheLifetime)
            {
                if (request.m_successCallback != null)
                    request.m_successCallback(cached);
                return;
            }

            request.m_syncNumber = ++s_syncNumber;
            request.m_gameVersion = GlobalParams.GAME_VERSION;
            request.m_inProgress = true;

            WWWForm form = new WWWForm();
            form.AddField("request", JSONCoder.Serialize(request, string.Empty, request.m_jsonFilters));
            if (accessToken != null)
                form.AddField("access_token", accessToken);
            if (request.m_addPostArgs != null)
            {
                foreach (KeyValuePair<string, string> arg in request.m_addPostArgs)
                    form.AddField(arg.Key, arg.Value);
            }

            Sending sending = new Sending();
            sending.m_request = request;
            sending.m_www = new WWW(request.m_api, form);
            sending.m_deadline = DateTime.UtcNow.AddSeconds(TIMEOUT);
            m_sendings.Add(sending);

            if (!request.m_silent && OperationStarted != null)
                OperationStarted(request.m_action);
            if (RequestSent != null)
                RequestSent(request);
        }

        /// <summary>
        /// The response is the one in error, null when the caller found the error itself.
        /// </summary>
        protected void OnNetworkError(Response response, string message, int errorCode)
        {
            if (NetworkError != null)
                NetworkError(message, errorCode);
        }

        /// <summary>
        /// Called when the server refused the access token. Sends the refresh token and resends
        /// the request with the new tokens; without a refresh token, or when the server refuses
        /// it, both tokens are cleared (and an override may sign in again).
        /// </summary>
        protected virtual void VRefreshToken(Request pendingRequest)
        {
            if (refreshToken == null)
            {
                accessToken = null;
                return;
            }

            Request refresh = Request.GetRequest(typeof(Dictionary<string, object>), NetworkAction.REFRESH_TOKEN, pendingRequest.m_api, new Dictionary<string, object>(), (response) =>
            {
                Dictionary<string, object> tokens = response.m_data as Dictionary<string, object>;
                accessToken = tokens["accessToken"] as string;
                refreshToken = tokens["refreshToken"] as string;
                SendRequest(pendingRequest);
            }, (response) =>
            {
                if (ErrorCodeOf(response) == ErrorCode.RESOURCE_UNAUTHORIZED)
                {
                    refreshToken = null;
                    VRefreshToken(pendingRequest);
                }
                else if (pendingRequest.m_buffered)
                {
                    AddToBuffer(pendingRequest);
                }
            });
            refresh.m_silent = true;
            refresh.m_addPostArgs = new Dictionary<string, string>
            {
                { "grant_type", "refresh_token" },
                { "client_id", OAUTH_CLIENT_ID },
                { "client_secret", OAUTH_CLIENT_SECRET },
                { "refresh_token", refreshToken }
            };

            accessToken = null;
            SendRequest(refresh);
        }

        private void Update()
        {
            List<Sending> ended = m_sendings.FindAll(s => s.m_www.isDone || DateTime.UtcNow > s.m_deadline);
            foreach (Sending sending in ended)
            {
                m_sendings.Remove(sending);
                Receive(sending);
            }
        }

        private void Receive(Sending sending)
        {
            Request request = sending.m_request;
            request.m_inProgress = false;

            Response response;
            if (!sending.m_www.isDone)
            {
                sending.m_www.Dispose();
                response = LocalError(request, "The server did not answer in time.", ErrorCode.REQUEST_TIMEOUT);
            }
            else if (sending.m_www.error != null)
            {
                response = LocalError(request, "The server could not be reached: " + sending.m_www.error, ErrorCode.HOST_UNREACHABLE);
            }
            else
            {
                response = JSONCoder.Deserialize(sending.m_www.text, new Response()) as Response;
                if (response == null)
                    response = LocalError(request, "The server's answer could not be read.", ErrorCode.ANSWER_MALFORMED);
                else if (response.m_type == Response.TYPE_SUCCESS && request.m_expectedType != null && !request.m_expectedType.IsInstanceOfType(response.m_data))
                    response = LocalError(request, "The answer to " + request.m_action + " is not a " + request.m_expectedType.Name + ".", ErrorCode.ANSWER_MALFORMED);
            }
            response.m_time = Time.realtimeSinceStartup;

            if (!request.m_silent && OperationEnded != null)
                OperationEnded(request.m_action);
            if (ResponseReceived != null)
                ResponseReceived(response);

            if (response.m_type == Response.TYPE_SUCCESS)
            {
                if (request.m_cached)
                    m_cache[request.m_cacheKey] = response;
                if (request.m_successCallback != null)
                    request.m_successCallback(response);
                return;
            }

            int errorCode = ErrorCodeOf(response);
            if (errorCode == ErrorCode.RESOURCE_UNAUTHORIZED)
            {
                // A refused refresh token is left to the refresh itself, which signs in again.
                if (request.m_action == NetworkAction.REFRESH_TOKEN)
                    request.m_errorCallback(response);
                else
                    VRefreshToken(request);
                return;
            }

            OnNetworkError(response, response.m_message, errorCode);

            // A buffered request that did not reach the server waits for FlushBuffer instead of
            // failing.
            if (request.m_buffered && (errorCode == ErrorCode.HOST_UNREACHABLE || errorCode == ErrorCode.REQUEST_TIMEOUT))
                AddToBuffer(request);
            else if (request.m_errorCallback != null)
                request.m_errorCallback(response);
        }

        private static Response LocalError(Request request, string message, int errorCode)
        {
            Response response = new Response();
            response.m_type = Response.TYPE_ERROR;
            response.m_what = request.m_action;
            response.m_message = message;
            response.m_syncNumber = request.m_syncNumber;
            response.m_data = (long)errorCode;
            return response;
        }

        private static int ErrorCodeOf(Response response)
        {
            return response.m_data is long ? (int)(long)response.m_data : ErrorCode.UNKNOW;
        }

        private class Sending
        {
            public Request m_request;
            public WWW m_www;
            public DateTime m_deadline;
        }
    }
}
