using System.Collections.Generic;
using UnityEngine;

namespace TorvaLix {
	/// <summary>
	/// Moves a Collider2D by kinematic box casts against CollisionMask and does not use rigidbody
	/// simulation.
	/// </summary>
	public class PlatformerPhysics : MonoBehaviour {
		private const int kMaxRaycastHits = 25;

		[Tooltip ("Layers that this object will collide with.")]
		public LayerMask CollisionMask;
		[SerializeField] private float _slopeTolerance = 1;
		[SerializeField] private float _raycastMargin = 0.01f;

		public static bool DrawDebugRays = false;

		private static PhysicsScene2D _physicsScene = default (PhysicsScene2D);
		/// <summary>
		/// Static buffers are shared by every instance, so casts must not overlap, and hits beyond
		/// 25 are dropped.
		/// </summary>
		private static readonly RaycastHit2D[] _raycastHits = new RaycastHit2D[kMaxRaycastHits];
		private static readonly List<RaycastHit2D> _raycastHitsForMovement = new List<RaycastHit2D> (kMaxRaycastHits * 2);
		private static readonly Dictionary<Transform, RaycastHit2D> _uniqueHits = new Dictionary<Transform, RaycastHit2D> ();

		private Collider2D _collider;

		public float TryMove (Direction4 direction, float distance) {
			if (distance == 0) {
				return 0;
			}
			if (distance < 0) {
				Debug.LogWarningFormat ("TryMove with negative distance {0}; inverting...", distance);
				distance = -distance;
				direction = direction.Opposite ();
			}

			float moveAmount = AllowedMove (direction, distance);
			ForceMove (direction, moveAmount);

			// Optionally, do a slope tolerance check
			float overflowLeft = distance - moveAmount;
			// If a horizontal move is blocked, it tries stepping up a slope; if not blocked, it
			// tries following the ground down a slope.
			if (_slopeTolerance > 0 && direction.IsHorizontal ()) {
				if (overflowLeft > 0) {
					var startingPos = transform.position;
					// Move up the remainder without activating
					float raiseDistance = overflowLeft * _slopeTolerance + float.Epsilon;
					float raiseAmount = AllowedMove (Direction4.Up, raiseDistance);
					ForceMove (Direction4.Up, raiseAmount);

					//attempt to move in direction
					float result = AllowedMove (direction, overflowLeft);
					ForceMove (direction, result);

					//reset to original position
					float startingY = startingPos.y - raiseDistance;
					float currentY = transform.position.y - startingY;
					// Drops back to the original height less the raise; finding ground on that
					// drop keeps the step, otherwise the step is undone.
					float netresult = AllowedMove (Direction4.Down, currentY);

					if (netresult < currentY) {
						ForceMove (Direction4.Down, netresult);
					} else {
						transform.position = startingPos;
					}
				} else {
					// Try to drop the remainder down
					float dropDistance = distance * _slopeTolerance + float.Epsilon;
					float moveDown = AllowedMove (Direction4.Down, dropDistance);
					// Sticks to a falling slope only when ground is within reach, so walking off a
					// ledge is not snapped downward.
					if (moveDown < dropDistance) {
						ForceMove (Direction4.Down, moveDown);
					}
				}
			}
			// Reports only the first, unstepped movement, not how far the slope step moved.
			return moveAmount;
		}

		public Vector2 TryMoveTo (Vector2 position) {
			var delta = new Vector2 (
				position.x - transform.position.x,
				position.y - transform.position.y
			);

			return TryMove (delta);
		}

		/// <summary>
		/// X is resolved before Y, so a diagonal move blocked by a corner slides along the wall.
		/// </summary>
		public Vector2 TryMove (Vector2 delta) {
			float moveX = TryMoveX (delta.x);
			float moveY = TryMoveY (delta.y);
			return new Vector2 (moveX, moveY);
		}

		public float TryMoveX (float delta) {
			var dir = delta >= 0f ? Direction4.Right : Direction4.Left;
			float result = TryMove (dir, Mathf.Abs (delta));
			// Zero moves right but also yields a sign of +1 times 0.
			return Mathf.Sign (delta) * result;
		}

		public float TryMoveY (float delta) {
			var dir = delta >= 0f ? Direction4.Up : Direction4.Down;
			float result = TryMove (dir, Mathf.Abs (delta));
			return Mathf.Sign (delta) * result;
		}

		// Tolerance must be enough to deal with slopes, but not so much to cause jitter
		public bool CanMoveInDirection (Direction4 direction) {
			var result = AllowedMove (direction, 0.02f);
			// A test of 0.02 needs more than 0.01 of free space, so a small gap still counts as
			// touching.
			return result > 0.01f;
		}

		public bool IsGrounded () {
			return !CanMoveInDirection (Direction4.Down);
		}

		public float AllowedMove (Direction4 direction, float distance) {
			if (distance == 0) {
				return 0;
			}
			if (distance < 0) {
				Debug.LogWarningFormat ("AllowedMove with negative distance {0}; inverting...", distance);
				distance = -distance;
				direction = direction.Opposite ();
			}

			// first, construct a list of raycast hits we need to consider
			_raycastHitsForMovement.Clear ();
			RaycastHitsForMovement (_raycastHitsForMovement, direction, distance);

			// second, iterate over hits and clamp the movement amount
			foreach (RaycastHit2D hit in _raycastHitsForMovement.ToArray ()) {
				// Only consider distance of the target is further than this hit is from the target
				// This is because otherwise we would be "shortening" ourselves if you think about
				// it... shortening the line would mean reducing the movement amount
				if (distance <= hit.distance) {
					break;
				}
				// Amount of actual distance moved: up to the hit, then as far as the hit object allows
				ICollidable collidable = hit.transform.GetComponent<ICollidable> () ?? DefaultCollidable.Get ();
				float amountMovedForSwap = hit.distance + collidable.AllowedMovementInto (transform, direction, distance - hit.distance);
				collidable.MovementInto (transform, direction, amountMovedForSwap - hit.distance);
				if (amountMovedForSwap < distance) {
					// shorten result to account for the hit
					distance = amountMovedForSwap;
				}
			}

			return distance;
		}

		public void ForceMove (Direction4 direction, float distance) {
			if (distance == 0) {
				return;
			}
			if (distance < 0) {
				Debug.LogWarningFormat ("Move with negative distance {0}; inverting...", distance);
				distance = -distance;
				direction = direction.Opposite ();
			}
			transform.position += (Vector3)direction.ToVector2 (distance);
		}

		public void RaycastHitsForMovement (List<RaycastHit2D> results, Direction4 direction, float distance) {
			if (distance == 0) {
				return;
			}

			if (distance < 0) {
				Debug.LogWarningFormat ("RaycastHitsForMovement with negative distance {0}; inverting...", distance);
				distance = -distance;
				direction = direction.Opposite ();
			}

			_uniqueHits.Clear ();

			// shrink bounds by raycast margin for edge detection
			Bounds bounds = _collider.bounds;
			Vector2 boundsSize = bounds.size;
			if (direction == Direction4.Left || direction == Direction4.Right) {
				// Remove vertical margins when doing horizontal raycasts so as
				// not to hit sides in corners
				boundsSize.y -= _raycastMargin * 2;
			} else {
				// Remove horizontal margins when doing vertical raycasts so as
				// not to hit tops and bottoms in corners
				boundsSize.x -= _raycastMargin * 2;
			}
			bounds.size = boundsSize;

			// use box cast to find distance to platform
			var filter = new ContactFilter2D () {
				useLayerMask = true,
				layerMask = CollisionMask,
			};
			// Pass a zero angle so the box stays aligned with the axes and matches the collider
			// bounds.
			int hitCount = _physicsScene.BoxCast (bounds.center, bounds.size, 0f,
				direction.ToVector2 (1f), distance, filter, _raycastHits);

			if (DrawDebugRays) {
				// Draw a ray across the edges of the cast for debug purposes
				if (direction == Direction4.Left || direction == Direction4.Right) {
					Vector2 top = (Vector2)bounds.center + Vector2.up * bounds.extents.y;
					Vector2 bottom = (Vector2)bounds.center - Vector2.up * bounds.extents.y;
					Debug.DrawLine (top, top + direction.ToVector2 (distance + bounds.extents.x), Color.magenta);
					Debug.DrawLine (bottom, bottom + direction.ToVector2 (distance + bounds.extents.x), Color.magenta);
					Debug.DrawLine (bounds.center, (Vector2)bounds.center + direction.ToVector2 (distance + bounds.extents.x), Color.red);
				} else {
					Vector2 left = (Vector2)bounds.center + Vector2.right * bounds.extents.x;
					Vector2 right = (Vector2)bounds.center - Vector2.right * bounds.extents.x;
					Debug.DrawLine (left, left + direction.ToVector2 (distance + bounds.extents.y), Color.magenta);
					Debug.DrawLine (right, right + direction.ToVector2 (distance + bounds.extents.y), Color.magenta);
					Debug.DrawLine (bounds.center, (Vector2)bounds.center + direction.ToVector2 (distance + bounds.extents.y), Color.red);
				}
			}

			for (int i = 0; i < hitCount; i++) {
				RaycastHit2D hit = _raycastHits [i];

				// Ignore when we see ourselves
				if (hit.transform == transform) {
					continue;
				}
				// Ignore when we're already outside the collider
				// (e.g. if we're so far inside a collider we can't even see our own entrance point)
				if (direction == Direction4.Left && hit.point.x > bounds.center.x) {
					continue;
				}
				if (direction == Direction4.Down && hit.point.y > bounds.center.y) {
					continue;
				}
				if (direction == Direction4.Up && hit.point.y < bounds.center.y) {
					continue;
				}
				if (direction == Direction4.Right && hit.point.x < bounds.center.x) {
					continue;
				}

				// Only the nearest hit per transform is kept, so a collider with several parts
				// counts once.
				if (!_uniqueHits.ContainsKey (hit.transform)) {
					_uniqueHits.Add (hit.transform, hit);
				} else if (_uniqueHits [hit.transform].distance > hit.distance) {
					_uniqueHits [hit.transform] = hit;
				}
			}

			// Add all hits without anything in between
			results.AddRange (_uniqueHits.Values);
		}

		protected void ConstructPlatformerPhysics () {
			_collider = this.GetRequiredComponent<Collider2D> ();
		}

		protected virtual void Awake () {
			ConstructPlatformerPhysics ();
		}
	}
}
