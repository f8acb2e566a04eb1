using UnityEngine;

namespace TorvaLix {
	/// <summary>
	/// Moves the object by Velocity each step, in Update or FixedUpdate as the timestep setting
	/// chooses, and stops the velocity along an axis where the move was blocked.
	/// </summary>
	[RequireComponent (typeof (PlatformerPhysics))]
	public class PlatformerVelocity : MonoBehaviour {
		public Vector2 Velocity;
		private PlatformerPhysics _physics;

		protected void ConstructPlatformerVelocity () {
			_physics = this.GetRequiredComponent<PlatformerPhysics> ();
		}

		protected virtual void Awake () {
			ConstructPlatformerVelocity ();
		}

		protected virtual void Update () {
			if (!Timestep.UseFixedUpdatePhysics) {
				DoUpdate ();
			}
		}

		protected virtual void FixedUpdate () {
			if (Timestep.UseFixedUpdatePhysics) {
				DoUpdate ();
			}
		}

		private void DoUpdate () {
			Vector2 delta = Velocity * Time.deltaTime;
			Vector2 moved = _physics.TryMove (delta);
			if (Mathf.Abs (moved.x) < Mathf.Abs (delta.x)) {
				Velocity.x = 0;
			}
			if (Mathf.Abs (moved.y) < Mathf.Abs (delta.y)) {
				Velocity.y = 0;
			}
		}
	}
}
