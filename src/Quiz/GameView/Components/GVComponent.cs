/*
 * Base for panels kept by GVComponentsManager. It saves the world position at wake-up and restores
 * it on hide. It also offers a countdown that subclasses arm with VStartClosing and handle in
 * VOnTimerEnded, which VUpdate calls once the time runs out.
 */
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;

namespace Quiz.GameView.Components
{
public class GVComponent : GameBehaviour
{
    public string m_key;

    private Vector3 m_position;
    private bool m_closing;
    private float m_timer;

    internal override void VAwake()
    {
        base.VAwake();
        m_position = transform.position;
    }

    internal override void VUpdate()
    {
        base.VUpdate();

        if (m_closing)
        {
            m_timer -= Time.deltaTime;
            if (m_timer <= 0)
                VOnTimerEnded();
        }
    }

    public virtual void VInitialize()
    { }

    public virtual void VShow()
    {
        m_closing = false;
        gameObject.SetActive(true);
    }

    public virtual void VHide()
    {
        transform.position = m_position;
        gameObject.SetActive(false);
    }
    protected virtual void VStartClosing(float time)
    {
        m_closing = true;
        m_timer = time;
    }

    /// <summary>
    /// Overrides need to call this base, since only it clears the private closing flag; otherwise
    /// VUpdate keeps calling this every frame.
    /// </summary>
    protected virtual void VOnTimerEnded()
    {
        m_closing = false;
    }
}
}
