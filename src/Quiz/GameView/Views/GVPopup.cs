/*
 * Base for animated popups: VShow activates the object and sets the Animator's "View" bool. VHide
 * either deactivates at once or clears the bool and waits out a 0.7 second countdown in VUpdate.
 * In both cases the popup ends inactive and back at the position saved by Initialize.
 */
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;

namespace Quiz.GameView.Views
{
public class GVPopup : GameBehaviour
{
    private const string VISIBLE_KEY = "View";
    private const float ANIM_DELAY = 0.7f;

    public string m_key;
    [Range(0,1)]
    public float m_probability;
    public AudioClip[] m_taunts;

    private Vector3 m_position;
    private bool m_closing;
    private float m_timer;
    protected Animator m_animator;


    protected override void VGetReferences()
    {
        m_animator = GameObjectUtils.GetComponent<Animator>(gameObject);
    }

    internal override void VUpdate()
    {
        if (m_closing)
        {
            m_timer -= Time.deltaTime;
            if (m_timer <= 0)
                OnTimerEnded();
        }
    }

    public virtual void Initialize()
    {
        // Needs to run before the first hide, since every hide path returns the popup to this
        // saved position.
        m_position = transform.position;
    }

    public virtual void VShow()
    {
        // Cancels a pending animated hide, so reshowing within the delay keeps the popup active.
        m_closing = false;
        gameObject.SetActive(true);
        m_animator.SetBool(VISIBLE_KEY, true);
    }

    public virtual void VHide(bool animate)
    {
        if (animate)
        {
            m_closing = true;
            m_timer = ANIM_DELAY;
            m_animator.SetBool(VISIBLE_KEY, false);
        }
        else
        {
            gameObject.SetActive(false);
            transform.position = m_position;
        }
    }

    private void OnTimerEnded()
    {
        m_closing = false;
        gameObject.SetActive(false);
        transform.position = m_position;
    }
}
}
