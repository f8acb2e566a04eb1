/*
 * Adds a fixed acceleration to the attached PlatformerVelocity once per step. It runs in Update or
 * FixedUpdate, as Timestep.UseFixedUpdatePhysics selects, so only one loop applies it.
 */
using UnityEngine;

namespace TorvaLix {
	[RequireComponent (typeof (PlatformerVelocity))]
	public class PlatformerConstantGravity : MonoBehaviour {
		[Tooltip ("Gravity applied to the object, in units / sec^2.")]
		public Vector2 Gravity = new Vector2 (0, -300);
		private PlatformerVelocity _velocity;

		protected void ConstructPlatformerConstantGravity () {
			_velocity = this.GetRequiredComponent<PlatformerVelocity> ();
		}

		protected virtual void Awake () {
			ConstructPlatformerConstantGravity ();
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
			// Inside FixedUpdate, Time.deltaTime is the fixed step, so one formula serves both
			// loops. At the default gravity and a 0.02 s step, velocity drops by 6 units/s per
			// call.
			_velocity.Velocity += Gravity * Time.deltaTime;
		}
	}
}
