/*
 * Applies gravity that depends on the jump button: the lighter ButtonDownGravity while it is held
 * and ButtonUpGravity otherwise, so holding longer rises higher. It runs in the update loop that
 * Timestep selects.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace TorvaLix {
	[RequireComponent (typeof (PlatformerVelocity))]
	public class PlatformerJumpGravity : MonoBehaviour {
		[SerializeField] private InputAction _jumpAction;
		[Tooltip ("Gravity applied to the object, in units / sec^2.")]
		public Vector2 ButtonUpGravity = new Vector2 (0, -300);
		[Tooltip ("Gravity applied to the object, in units / sec^2.")]
		public Vector2 ButtonDownGravity = new Vector2 (0, -150);
		private PlatformerVelocity _velocity;

		protected void ConstructPlatformerJumpGravity () {
			_velocity = this.GetRequiredComponent<PlatformerVelocity> ();
		}

		protected virtual void Awake () {
			ConstructPlatformerJumpGravity ();
		}

		protected virtual void Start () {
			_jumpAction.Enable ();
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
			_velocity.Velocity += CurrentGravity () * Time.deltaTime;
		}

		public Vector2 CurrentGravity () {
			// Held means an analog value above 0.5. At the defaults and a 0.02 s step, vertical
			// velocity falls by 3 units/s while held and by 6 after release.
			if (_jumpAction.ReadValue<float> () > 0.5) {
				return ButtonDownGravity;
			}
			return ButtonUpGravity;
		}
	}
}
