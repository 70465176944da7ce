/*
 * Base view for the quiz screens: it records the object's world position on awake, looks up its
 * Animator, and shows or hides itself by setting the Animator's "Visible" bool.
 */
using System;
using SOLLETRO.Utils;
using UnityEngine;

namespace Quiz.GameView.Views
{
    public class GVView : SOLLETRO.GameBehaviour
    {
        private const string KEY_VISIBLE = "Visible";

        public string m_key;

        [Range(0, 1)]
        public float m_probability;
        public AudioClip[] m_taunts;
        public Vector3 m_position;

        protected Animator m_animator;

        internal override void VAwake()
        {
            base.VAwake();
            // Captured once on awake, so later movement of the transform does not update it.
            m_position = transform.position;
        }

        protected override void VGetReferences()
        {
            base.VGetReferences();

            m_animator = GameObjectUtils.GetComponent<Animator>(gameObject);
        }

        public virtual void VInitialize()
        {
        }

        /// <summary>
        /// Методы описывают, как контроллер проявится и скроется
        /// </summary>
        public virtual void VShow()
        {
            m_animator.SetBool(KEY_VISIBLE, true);
        }

        /// <summary>
        /// When animate is false this base method changes nothing.
        /// </summary>
        public virtual void VHide(bool animate)
        {
            if (animate)
            {
                m_animator.SetBool(KEY_VISIBLE, false);
            }
        }
    }
}
