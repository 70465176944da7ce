/*
 * Shows playlist download progress. Progress clips the bar's right edge to the given fraction,
 * State switches the label between downloading and extracting, and Playlist is forwarded to an
 * embedded grid item. m_timerFix counts time since the last show or hide, and progress values are
 * ignored until one second has passed. Cancel raises DownloadCancelled, and the cancel button is
 * hidden once extraction starts.
 */
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;
using Quiz.GameView.Challenges;

namespace Quiz.GameView.Views
{
public class GVPopupDownload : GVPopup
{
    private const string KEY_DOWLOADING = "playlist.downloading";
    private const string KEY_EXTRACTING = "playlist.extracting";
    private const float WAIT_UNTIL = 1f;

    public event ActionPerformedHandler DownloadCancelled;

    private tk2dClippedSprite m_progressBar;
    private tk2dTextMeshLocalized m_stateKey;
    private GameObject m_cancelButton;
    private float m_progress;
    private float m_timerFix;
    private int m_state;
    private GVPlaylistGridItem m_playlistItem;

    public float Progress 
    { 
        set 
        {
            // Within the first second after a show or hide the bar is held empty. A value of 0.8
            // set at 0.5 s leaves it at 0, while the same value at 1.2 s fills 80% of it.
            if (m_timerFix >= WAIT_UNTIL)
            {
                m_progress = value;
                m_progressBar.clipTopRight = new Vector2(m_progress, 1); 
            }
            else
                m_progressBar.clipTopRight = new Vector2(0, 1); 
        } 
    }

    public int State
    {
        set
        {
            m_state = value;
            switch (m_state)
            {
                case PlaylistDownloadState.DOWNLOADING:
                    m_stateKey.LocalizedKey = KEY_DOWLOADING;
                    break;
                case PlaylistDownloadState.EXTRACTING:
                    // Cancelling stops being offered once extraction begins; VShow turns the
                    // button back on. Other state values leave the label unchanged.
                    m_stateKey.LocalizedKey = KEY_EXTRACTING;
                    m_cancelButton.SetActive(false);
                    break;
            }
        }

    }

    public Playlist Playlist { get { return m_playlistItem.Playlist; } set { m_playlistItem.Playlist = value; } }

    internal override void VAwake()
    {
        base.VAwake();
        Progress = 0;
    }

    protected override void VGetReferences()
    {
        base.VGetReferences();

        m_progressBar = GameObjectUtils.GetComponent<tk2dClippedSprite>(transform.Find("Content/Progress bar/Bar").gameObject);
        m_stateKey = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Content/Progress bar/Label").gameObject);
        m_playlistItem = GameObjectUtils.GetComponent<GVPlaylistGridItem>(transform.Find("Content/Playlist").gameObject);
        m_cancelButton = transform.Find("Content/Button Cancel container").gameObject;
    }

    internal override void VUpdate()
    {
        base.VUpdate();
        // Runs every frame while active, so m_timerFix keeps growing until the next show or hide
        // resets it.
        m_timerFix += Time.deltaTime;
    }

    public override void VShow()
    {
        base.VShow();
        m_cancelButton.SetActive(true);
        Progress = 0;
        m_timerFix = 0;
    }

    public override void VHide(bool animate)
    {
        base.VHide(animate);
        m_timerFix = 0;
    }

    private void ACT_CancelDownload()
    {
        // Only raises the event; the popup does not hide itself here.
        if (DownloadCancelled != null) DownloadCancelled();
    }
}
}
