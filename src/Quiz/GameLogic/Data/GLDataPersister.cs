using System.IO;
using UnityEngine;
using SOLLETRO.Utils;

namespace Quiz.GameLogic.Data
{
    /// <summary>
    /// Keeps objects as JSON text in files under persistentDataPath.
    /// </summary>
    public static class GLDataPersister
    {
        public static void Persist(object data, string file)
        {
            string path = Path.Combine(Application.persistentDataPath, file);
            File.WriteAllText(path, JSONCoder.Serialize(data, string.Empty, null));
            SetNoBackupFlag(path);
        }

        /// <summary>
        /// The text persisted under that name, or string.Empty when there is none.
        /// </summary>
        public static string Get(string file)
        {
            string path = Path.Combine(Application.persistentDataPath, file);
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        public static void Erase(string file)
        {
            File.Delete(Path.Combine(Application.persistentDataPath, file));
        }

        /// <summary>
        /// Keeps the file out of the iCloud backup; other platforms have nothing to do.
        /// </summary>
        public static void SetNoBackupFlag(string path)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                UnityEngine.iOS.Device.SetNoBackupFlag(path);
        }
    }
}
