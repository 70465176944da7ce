/*
 * Tracks an intro animation: IsPlaying is true from VStart until OnAnimationEnded clears it and
 * raises AnimationEnded.
 */
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;

namespace Quiz.GameView.Views
{
public class GVIntro : GameBehaviour
{
    private bool m_isPlaying;
 
    public event SimpleHandler AnimationEnded;
    public bool IsPlaying { get { return m_isPlaying; } }


    internal override void VStart()
    {
        base.VStart();
        m_isPlaying = true;
    }

    private void OnAnimationEnded()
    {
        m_isPlaying = false;
        if (AnimationEnded != null) AnimationEnded();
    }
}
}
