/*
 * Records which Unity update callback last ran on a lazily created singleton, so static queries
 * can tell whether the caller is inside a fixed step. Before any callback, the type reads as
 * Update.
 */
using UnityEngine;

namespace TorvaLix
{
    public class UpdateTracker : MonoBehaviour
    {
        public enum UpdateType
        {
            Update,
            FixedUpdate,
            LateUpdate
        }

        private UpdateType _updateType;
        private float _lastFixedUpdateTime = -1;
        private float _currentFixedUpdateTime = -1;

        private static UpdateTracker _instance => SingletonBehavior<UpdateTracker>.Get();
        public static UpdateType CurrentType()
        {
            return _instance._updateType;
        }

        public static bool IsFixedUpdate()
        {
            return _instance._updateType == UpdateType.FixedUpdate;
        }

        public static float LastFixedUpdateTime()
        {
            return _instance._lastFixedUpdateTime;
        }

        protected virtual void Update()
        {
            _updateType = UpdateType.Update;
        }

        protected virtual void LateUpdate()
        {
            _updateType = UpdateType.LateUpdate;
        }

        protected virtual void FixedUpdate()
        {
            _updateType = UpdateType.FixedUpdate;
            // Shifts the previous step's time into _lastFixedUpdateTime. LastFixedUpdateTime
            // therefore gives the unscaled time of the step before the latest one, and -1 until
            // two fixed steps have run.
            _lastFixedUpdateTime = _currentFixedUpdateTime;
            _currentFixedUpdateTime = Time.unscaledTime;
        }
    }
}
