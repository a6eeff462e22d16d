/*
 * Plays states on the sibling Animator: one state at Start and another on each click, each from
 * its beginning on layer 0.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Acronym
{
    [RequireComponent(typeof(Animator))]
    public class UIPlayAnimation : InteractableBase
    {
        [SerializeField]
        [FormerlySerializedAs("animationName")]
        private string m_onStartAnimation = string.Empty;
        [SerializeField]
        [FormerlySerializedAs("animationName")]
        private string m_onClickAnimation = string.Empty;
        [SerializeField]
        private bool m_playOnStart = true;

        private Animator m_animator;
        private Animator animator
        {
            get
            {
                if (m_animator == null)
                {
                    m_animator = GetComponent<Animator>();
                }
                return m_animator;
            }
        }

        void Start()
        {
            // With m_playOnStart off, the start state is still entered but at speed 0, so the
            // object holds that state's first frame.
            float speed = 0.0f;
            if (m_playOnStart)
            {
                speed = 1.0f;
            }
            Play(m_onStartAnimation, speed);
        }

        public override void OnButtonClick()
        {
            Play(m_onClickAnimation, 1.0f);
        }

        public void Play(string stateName)
        {
            Play(stateName, 1.0f);
        }

        public void Play(string stateName, float speed)
        {
            animator.speed = 1.0f;
            animator.speed = speed;
            // Layer 0 and normalized time 0 restart the state from its beginning even if it is
            // already playing; the speed set here also applies to later states until it is
            // changed.
            animator.Play(stateName, 0, 0.0f);
        }
    }
}
