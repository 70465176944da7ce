using SOLLETRO;
using SOLLETRO.Localization;

/// <summary>
/// Shows the text of its LocalizedKey in the tk2dTextMesh of its GameObject, again at each
/// language change.
/// </summary>
public class tk2dTextMeshLocalized : GameBehaviour
{
    public string m_localizedKey;

    private tk2dTextMesh m_textMesh;

    private OnLanguageChangedHandler m_onLanguageChanged;

    /// <summary>
    /// Setting it shows the new text at once.
    /// </summary>
    public string LocalizedKey
    {
        get { return m_localizedKey; }
        set
        {
            m_localizedKey = value;
            Refresh();
        }
    }

    protected override void VGetReferences()
    {
        base.VGetReferences();
        m_textMesh = GetComponent<tk2dTextMesh>();
    }

    internal override void VAwake()
    {
        base.VAwake();
        m_onLanguageChanged = (language) => Refresh();
        Localize.instance.OnLanguageChanged += m_onLanguageChanged;
    }

    internal void OnDestroy()
    {
        Localize.instance.OnLanguageChanged -= m_onLanguageChanged;
    }

    internal override void VStart()
    {
        base.VStart();
        Refresh();
    }

    /// <summary>
    /// Does nothing before VAwake has found the text mesh, or without a key.
    /// </summary>
    public void Refresh()
    {
        if (m_textMesh == null || string.IsNullOrEmpty(m_localizedKey))
        {
            return;
        }
        m_textMesh.text = Localize.instance.ThatString(m_localizedKey);
        m_textMesh.Commit();
    }
}
