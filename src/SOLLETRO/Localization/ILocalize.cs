/*
 * Localization contract: texts by key, placeholder variables, and language changes announced
 * through OnLanguageChanged.
 */
namespace SOLLETRO.Localization
{
    public interface ILocalize
    {
        event OnLanguageChangedHandler OnLanguageChanged;
        string CurrentLanguage { get; }
        bool ChangeLanguage(string language);
        string ThatString(string key);
        void SetVariable(string variable, string value);
    }

    /// <summary>
    /// Receives the new language.
    /// </summary>
    public delegate void OnLanguageChangedHandler(string language);
}
