/*
 * Collision rule for a one-way platform. Anything moving down stops at its surface, movement in
 * every other direction passes through, and contact has no effect.
 */
using UnityEngine;

namespace TorvaLix {
	public class OneWayPlatformCollidable : MonoBehaviour, ICollidable {
		public float AllowedMovementInto (Transform transform, Direction4 direction, float collideDistance) {
			return direction == Direction4.Down ? 0 : collideDistance;
		}

		public void MovementInto (Transform transform, Direction4 direction, float collideDistance) {
		}
		protected void ConstructOneWayPlatformCollidable () {
		}

		protected virtual void Awake () {
			ConstructOneWayPlatformCollidable ();
		}
	}
}
