/*
 * Sets a fixed upward velocity when jump is pressed and allows up to JumpCount jumps before the
 * next landing. The landing check that resets the counter runs in the loop Timestep selects, while
 * the press itself is polled in Update.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace TorvaLix {
	[RequireComponent (typeof (PlatformerVelocity))]
	[RequireComponent (typeof (PlatformerPhysics))]
	public class PlatformerJump : MonoBehaviour {
		[SerializeField] private InputAction _jumpAction;
		public float Speed = 75f;
		public int JumpCount = 1;

		public IntEvent JumpEvent;

		/// <summary>
		/// Starts at 1, so with JumpCount 1 no jump is possible until the first grounded check
		/// resets it to 0.
		/// </summary>
		private int _currentJump = 1;

		private PlatformerVelocity _velocity;
		private PlatformerPhysics _physics;

		protected virtual void ConstructPlatformerJump () {
			_velocity = this.GetRequiredComponent<PlatformerVelocity> ();
			_physics = this.GetRequiredComponent<PlatformerPhysics> ();
		}

		protected virtual void Awake () {
			ConstructPlatformerJump ();
		}

		protected virtual void Start () {
			_jumpAction.Enable ();
		}

		protected virtual void Update () {
			if (!Timestep.UseFixedUpdatePhysics) {
				DoUpdate ();
			}
			if (_jumpAction.triggered && CanJump ()) {
				Jump ();
			}
		}

		protected virtual void FixedUpdate () {
			if (Timestep.UseFixedUpdatePhysics) {
				DoUpdate ();
			}
		}

		private void DoUpdate () {
			// Requiring non-positive vertical speed keeps the counter from resetting during a
			// jump's first step, while the body may still touch the ground.
			if (_physics.IsGrounded () && _velocity.Velocity.y <= 0) {
				_currentJump = 0;
			}
		}

		private bool CanJump () {
			return _currentJump < JumpCount;
		}

		private void Jump () {
			_velocity.Velocity.y = Speed;
			_currentJump++;
			// Passes the 1-based number of the jump just made, for example 2 for a double jump.
			JumpEvent.Invoke (_currentJump);
		}
	}
}
