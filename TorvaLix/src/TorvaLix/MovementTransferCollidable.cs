/*
 * Makes an object pushable. When something moves into it, it reports how far its own
 * PlatformerPhysics can move that way and then moves it that far, so the pusher advances only as
 * far as the push succeeds.
 */
using UnityEngine;

namespace TorvaLix {
	[RequireComponent (typeof (PlatformerPhysics))]
	public class MovementTransferCollidable : MonoBehaviour, ICollidable {
		private PlatformerPhysics _physics;

		public float AllowedMovementInto (Transform transform, Direction4 direction, float collideDistance) {
			return _physics.AllowedMove (direction, collideDistance);
		}

		public void MovementInto (Transform transform, Direction4 direction, float collideDistance) {
			_physics.ForceMove (direction, collideDistance);
		}

		protected void ConstructMovementTransferCollidable () {
			_physics = this.GetRequiredComponent<PlatformerPhysics> ();
		}

		protected virtual void Awake () {
			ConstructMovementTransferCollidable ();
		}
	}
}
