using System;
using UnityEngine;

namespace NORROVIO.Start
{
    /// <summary>
    /// The host's part of an Animator Controller asset. The engine stand-in's Animator
    /// has states but no state machine, so what the controller would do by itself is
    /// done here: the entry state, exit-time transitions (a state that has played once
    /// goes on to the next one) and objects that the clips switch on only while their
    /// state plays (for instance a weapon's hit box during the swing).
    /// </summary>
    public class AnimatorTransitions : MonoBehaviour
    {
        [Serializable]
        public class Transition
        {
            public string from;
            public string to;
        }

        [Serializable]
        public class Activation
        {
            public string state;
            public GameObject target;
        }

        public Animator m_Animator;
        public int m_Layer;
        public string m_EntryState;
        public Transition[] m_Transitions = new Transition[0];
        public Activation[] m_Activations = new Activation[0];

        /// <summary>Adds the component to the animator's object.</summary>
        public static AnimatorTransitions Add(Animator animator)
        {
            var transitions = animator.gameObject.AddComponent<AnimatorTransitions>();
            transitions.m_Animator = animator;
            return transitions;
        }

        /// <summary>The state the animator starts in.</summary>
        public AnimatorTransitions Entry(string state)
        {
            m_EntryState = state;
            return this;
        }

        /// <summary>When "from" has played to its end, "to" starts.</summary>
        public AnimatorTransitions Exit(string from, string to)
        {
            Array.Resize(ref m_Transitions, m_Transitions.Length + 1);
            m_Transitions[m_Transitions.Length - 1] = new Transition { from = from, to = to };
            return this;
        }

        /// <summary>The target is active only while the state plays.</summary>
        public AnimatorTransitions ActiveWhile(string state, GameObject target)
        {
            Array.Resize(ref m_Activations, m_Activations.Length + 1);
            m_Activations[m_Activations.Length - 1] = new Activation { state = state, target = target };
            return this;
        }

        void OnEnable()
        {
            PlayEntry();
        }

        // An animator that has just been (re)activated or re-enabled stands in no state yet.
        void PlayEntry()
        {
            if (m_Animator != null && !string.IsNullOrEmpty(m_EntryState) && m_Animator.GetCurrentAnimatorStateInfo(m_Layer).IsName(""))
            {
                m_Animator.Play(m_EntryState, m_Layer, 0f);
            }
        }

        // The animator advances after Update: its states are looked at once they have moved on.
        void LateUpdate()
        {
            if (m_Animator == null || !m_Animator.isActiveAndEnabled)
            {
                return;
            }

            PlayEntry();
            var info = m_Animator.GetCurrentAnimatorStateInfo(m_Layer);
            foreach (var transition in m_Transitions)
            {
                if (info.IsName(transition.from) && info.normalizedTime >= 1f)
                {
                    m_Animator.Play(transition.to, m_Layer, 0f);
                    info = m_Animator.GetCurrentAnimatorStateInfo(m_Layer);
                    break;
                }
            }

            foreach (var activation in m_Activations)
            {
                if (activation.target == null)
                {
                    continue;
                }

                bool active = info.IsName(activation.state);
                if (activation.target.activeSelf != active)
                {
                    activation.target.SetActive(active);
                }
            }
        }
    }
}
