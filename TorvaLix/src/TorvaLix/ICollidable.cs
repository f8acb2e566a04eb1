using UnityEngine;

namespace TorvaLix {
	/// <summary>
	/// Asked by PlatformerPhysics how far a mover may go on into this object once its box cast hits
	/// it, and told when the mover does.
	/// </summary>
	public interface ICollidable {
		float AllowedMovementInto (Transform transform, Direction4 direction, float collideDistance);

		void MovementInto (Transform transform, Direction4 direction, float collideDistance);
	}
}
