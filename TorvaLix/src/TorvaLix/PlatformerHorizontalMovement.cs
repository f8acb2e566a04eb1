/*
 * Moves the object sideways from two input actions, asking PlatformerPhysics to move Speed times
 * the frame time in whichever loop Timestep selects. Blocked movement is shortened by the physics,
 * not here.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace TorvaLix {
	public class PlatformerHorizontalMovement : MonoBehaviour {
		[SerializeField] private InputAction _leftAction;
		[SerializeField] private InputAction _rightAction;

		public float Speed = 50f;

		private PlatformerPhysics _physics;

		protected virtual void ConstructPlatformerHorizontalMovement () {
			_physics = this.GetRequiredComponent<PlatformerPhysics> ();
		}

		protected virtual void Awake () {
			ConstructPlatformerHorizontalMovement ();
		}

		protected virtual void Start () {
			_leftAction.Enable ();
			_rightAction.Enable ();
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
			// Analog values above 0.5 count as pressed.
			bool left = _leftAction.ReadValue<float> () > 0.5;
			bool right = _rightAction.ReadValue<float> () > 0.5;
			// Pressing both keys or neither moves nothing. Example: Speed 50 at a 0.02 s step asks
			// for 1 unit.
			if (left && !right) {
				_physics.TryMove (Direction4.Left, Speed * Time.deltaTime);
			} else if (right && !left) {
				_physics.TryMove (Direction4.Right, Speed * Time.deltaTime);
			}
		}
	}
}
