using System.Collections.Generic;

using UnityEngine;

namespace Quiz.GameLogic.Push
{
    /// <summary>
    /// Push notifications on Android, through the native push plugin. Id is the registration id,
    /// empty until the plugin gives one; nothing arrives outside an Android player.
    /// </summary>
    public class GLAndroidPush
    {
        private const string PLUGIN_CLASS = "ch.calraria.dtqnativeplugin.PushPlugin";
        private const string LISTENER_INTERFACE = "ch.calraria.dtqnativeplugin.PushListener";

        private string m_id = string.Empty;

        public event MessageHandler Message;

        public string Id
        {
            get { return m_id; }
        }

        /// <summary>
        /// Only an Android player has the plugin; elsewhere nothing is asked.
        /// </summary>
        public void Register()
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            using (AndroidJavaClass plugin = new AndroidJavaClass(PLUGIN_CLASS))
            {
                plugin.CallStatic("register", new Listener(this));
            }
        }

        /// <summary>
        /// The plugin's listener: the plugin calls its methods by name.
        /// </summary>
        internal class Listener : AndroidJavaProxy
        {
            private GLAndroidPush m_push;

            public Listener(GLAndroidPush push) : base(LISTENER_INTERFACE)
            {
                m_push = push;
            }

            public void onRegistered(string registrationId)
            {
                m_push.m_id = registrationId;
            }

            public void onMessage(string json)
            {
                if (m_push.Message != null)
                    m_push.Message(MiniJSON.Json.Deserialize(json) as Dictionary<string, object>);
            }
        }
    }
}
