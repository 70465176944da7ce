using UnityEngine;

namespace Quiz.GameLogic.Push
{
    /// <summary>
    /// Push notifications on Android, through the native push plugin. Id is the registration id,
    /// empty until one arrives; none arrives outside an Android player.
    /// </summary>
    public class GLAndroidPush
    {
        private const string PLUGIN_CLASS = "ch.calraria.dtqnativeplugin.PushPlugin";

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
                plugin.CallStatic("register");
            }
        }
    }
}
