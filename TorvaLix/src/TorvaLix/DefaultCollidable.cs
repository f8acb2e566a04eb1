/*
 * Shared fallback for hit objects with no collision rule of their own: it lets nothing move into
 * it and ignores contact.
 */
using UnityEngine;

namespace TorvaLix {
	public class DefaultCollidable : ICollidable {
		private static DefaultCollidable _instance = new DefaultCollidable ();

		private DefaultCollidable () {
		}

		public static DefaultCollidable Get () {
			return _instance;
		}

		public float AllowedMovementInto (Transform transform, Direction4 direction, float collideDistance) {
			// Zero stops the mover at the point of contact.
			return 0;
		}

		public void MovementInto (Transform transform, Direction4 direction, float collideDistance) {
		}
	}
}
