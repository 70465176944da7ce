// Stand-in for MediaPlayerCtrl, the video player plugin component: keeps the file it is given
// and whether it plays; nothing is shown.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public string m_strFileName;

    private bool m_playing;

    public void Load(string strFileName)
    {
        m_strFileName = strFileName;
    }

    public void Play()
    {
        m_playing = true;
    }

    public void UnLoad()
    {
        m_playing = false;
        m_strFileName = null;
    }
}
