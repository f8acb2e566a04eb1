/*
 * Wraps the Animator on the same object so callers switch layer-0 states by name, optionally
 * queueing a follow-up state that plays once the current one reaches normalized time 1. Play
 * switches and records the state. Update runs only while a follow-up is queued, because Play
 * enables the component just then. Start plays the serialized initial state from its beginning.
 */
using System;
using UnityEngine;

namespace TorvaLix
{
    public class AnimatorManager : MonoBehaviour
    {
        /// <summary>
        /// Chooses how Play treats the start time: DontRepeat skips a request for the state already
        /// recorded, KeepProgress carries the current normalized time into the new state, and Reset
        /// starts at the progress argument.
        /// </summary>
        public enum Transition
        {
            DontRepeat,
            KeepProgress,
            Reset
        }

        [SerializeField]
        private string _initialState;

        private string _state = null;
        /// <summary>
        /// Setting this goes through Play with DontRepeat and no follow-up, so assigning the
        /// current name does nothing.
        /// </summary>
        public string State
        {
            get => _state;
            set => Play(value);
        }

        private string _nextState;
        private AnimatorStateInfo _info => _animator.GetCurrentAnimatorStateInfo(0);

        private Animator _animator;

        public void Play(string state, Transition transition = Transition.DontRepeat, string nextState = null, float progress = 0)
        {
            if (transition == Transition.DontRepeat && _state == state)
            {
                return;
            }

            if (transition == Transition.Reset)
            {
                _animator.Play(state, 0, progress);
            }
            else if (transition == Transition.KeepProgress)
            {
                _animator.Play(state, 0, _info.normalizedTime);
            }
            else
            {
                _animator.Play(state, 0);
            }

            // Evaluates the animator at once so that _info, IsDone and Progress read the new state
            // in the same frame.
            _animator.Update(0);
            _state = state;
            _nextState = nextState;
            enabled = _nextState != null;
        }

        public void PlayAndResume(string state, Transition transition = Transition.DontRepeat)
        {
            Play(state, transition, _state);
        }

        public bool IsDone()
        {
            return _info.normalizedTime >= 1.0f;
        }

        public float Progress()
        {
            return _info.normalizedTime;
        }

        public bool HasState(string state)
        {
            return _animator.HasState(0, Animator.StringToHash(state));
        }

        public void TriggerReset()
        {
            Start();
        }

        protected void ConstructAnimatorManager()
        {
            _animator = this.GetRequiredComponent<Animator>();
        }

        protected virtual void Awake()
        {
            ConstructAnimatorManager();
        }

        protected virtual void Start()
        {
            if (!string.IsNullOrEmpty(_initialState))
            {
                Play(_initialState, Transition.Reset);
            }

            enabled = false;
        }

        protected virtual void Update()
        {
            if (_nextState != null && IsDone())
            {
                Play(_nextState);
            }
        }
    }
}
