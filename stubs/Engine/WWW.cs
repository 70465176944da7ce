// Stand-in for UnityEngine's WWW and WWWForm: real HTTP through one shared HttpClient, run in the
// background (GET, or POST of a form); file:// URLs read the file. When QUIZ_SERVER is set
// (e.g. http://127.0.0.1:5080), every http/https request goes to that server, keeping the path
// and the query.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    public class WWW : IDisposable
    {
        private static readonly HttpClient s_client = new HttpClient();

        private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        private volatile bool m_isDone;
        private volatile float m_progress;
        private byte[] m_bytes;
        private string m_error;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                ReadFile(new Uri(url).LocalPath);
                return;
            }
            HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, Redirect(url));
            if (form != null)
                request.Content = new FormUrlEncodedContent(form.m_fields);
            Task.Run(() => Send(request));
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return m_isDone; }
        }

        /// <summary>
        /// Reaches 1 only for a download that succeeded.
        /// </summary>
        public float progress
        {
            get { return m_progress; }
        }

        public byte[] bytes
        {
            get { return m_bytes; }
        }

        public string text
        {
            get { return m_bytes == null ? string.Empty : Encoding.UTF8.GetString(m_bytes); }
        }

        /// <summary>
        /// Null when the request succeeded.
        /// </summary>
        public string error
        {
            get { return m_error; }
        }

        /// <summary>
        /// The downloaded file as a sound, named after it; null until it arrived (a file:// one
        /// is read at once).
        /// </summary>
        public AudioClip audioClip
        {
            // The clip here carries only a name taken from the url and is never built from the
            // downloaded bytes, where Unity decodes those bytes into audio.
            get { return m_isDone && m_error == null ? new AudioClip(Path.GetFileNameWithoutExtension(new Uri(url).LocalPath)) : null; }
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public void Dispose()
        {
            m_cancel.Cancel();
        }

        private static string Redirect(string url)
        {
            string server = Environment.GetEnvironmentVariable("QUIZ_SERVER");
            Uri uri = new Uri(url);
            if (string.IsNullOrEmpty(server) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                return url;
            return server.TrimEnd('/') + uri.PathAndQuery;
        }

        private void ReadFile(string path)
        {
            try
            {
                m_bytes = File.ReadAllBytes(path);
                m_progress = 1f;
            }
            catch (IOException e)
            {
                m_error = e.Message;
            }
            catch (UnauthorizedAccessException e)
            {
                m_error = e.Message;
            }
            m_isDone = true;
        }

        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await s_client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, m_cancel.Token))
                {
                    long? length = response.Content.Headers.ContentLength;
                    MemoryStream content = new MemoryStream();
                    using (Stream stream = await response.Content.ReadAsStreamAsync(m_cancel.Token))
                    {
                        byte[] buffer = new byte[81920];
                        int read;
                        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, m_cancel.Token)) > 0)
                        {
                            content.Write(buffer, 0, read);
                            if (length > 0)
                                m_progress = Math.Min(0.99f, (float)content.Length / length.Value);
                        }
                    }
                    m_bytes = content.ToArray();
                    if (response.IsSuccessStatusCode)
                        m_progress = 1f;
                    else
                        m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
            m_isDone = true;
        }
    }
}
