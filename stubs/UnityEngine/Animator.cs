// Stand-in for Unity's Animator: named states with lengths on layer 0, whose time the host advances each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime;
        public float length;
        public int shortNameHash;
        public bool loop;
        public bool IsName(string name) => Animator.StringToHash(name) == shortNameHash;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, (string name, float length, bool loop)> _states = new Dictionary<int, (string, float, bool)>();
        private int _current;
        private float _time;

        /// <summary>What the controller asset would hold: a state and its length in seconds.</summary>
        public void AddState(string name, float length, bool loop = false) => _states[StringToHash(name)] = (name, length, loop);

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public bool HasState(int layerIndex, int stateID) => layerIndex == 0 && _states.ContainsKey(stateID);

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);

        /// <summary>Without a time the state restarts unless it is already the current one.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            int hash = StringToHash(stateName);
            if (!_states.TryGetValue(hash, out var state))
            {
                Debug.LogWarning($"Animator.GotoState: State could not be found");
                return;
            }
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (hash != _current)
                {
                    _time = 0;
                }
            }
            else
            {
                _time = normalizedTime * state.length;
            }
            _current = hash;
        }

        public void Update(float deltaTime) => _time += deltaTime;

        /// <summary>
        /// The layer index is ignored, as is Play's layer argument, so every layer reports the one
        /// state; a real Animator keeps a separate state per layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            _states.TryGetValue(_current, out var state);
            return new AnimatorStateInfo
            {
                shortNameHash = _current,
                length = state.length,
                loop = state.loop,
                normalizedTime = state.length > 0 ? _time / state.length : 0,
            };
        }
    }
}
