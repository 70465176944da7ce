using System.Collections.Generic;
using UnityEngine;

namespace SOLLETRO.Localization
{
    /// <summary>
    /// The texts of one language, read in VStart from Resources/Localization/&lt;language&gt;.txt:
    /// one "key=value" a line, blank lines and lines starting with '#' skipped. A text may hold
    /// placeholders {name}, filled by SetVariable.
    /// </summary>
    public class Localize : GameBehaviour
    {
        public const string DEFAULT_LANGUAGE = "en";

        private const string STRINGS_FOLDER = "Localization/";

        public static Localize instance;

        public event OnLanguageChangedHandler OnLanguageChanged;

        private Dictionary<string, string> m_strings = new Dictionary<string, string>();

        private Dictionary<string, string> m_variables = new Dictionary<string, string>();

        /// <summary>
        /// Null until the language is loaded.
        /// </summary>
        public string CurrentLanguage { get; private set; }

        internal void Awake()
        {
            instance = this;
        }

        internal override void VStart()
        {
            base.VStart();
            Load(DEFAULT_LANGUAGE);
        }

        /// <summary>
        /// The text of the key with its placeholders filled, or the key itself when it has none.
        /// </summary>
        public string ThatString(string key)
        {
            string text;
            if (!m_strings.TryGetValue(key, out text))
            {
                return key;
            }
            foreach (KeyValuePair<string, string> variable in m_variables)
            {
                text = text.Replace("{" + variable.Key + "}", variable.Value);
            }
            return text;
        }

        /// <summary>
        /// The value replaces {variable} in every text given from now on.
        /// </summary>
        public void SetVariable(string variable, string value)
        {
            m_variables[variable] = value;
        }

        private void Load(string language)
        {
            m_strings.Clear();
            foreach (string line in Resources.Load<TextAsset>(STRINGS_FOLDER + language).text.Split('\n'))
            {
                string entry = line.Trim();
                int separator = entry.IndexOf('=');
                if (entry.StartsWith("#") || separator < 0)
                {
                    continue;
                }
                m_strings[entry.Substring(0, separator).Trim()] = entry.Substring(separator + 1).Trim();
            }
            CurrentLanguage = language;
            if (OnLanguageChanged != null)
            {
                OnLanguageChanged(language);
            }
        }
    }
}
