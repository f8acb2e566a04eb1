/*
 * Defines four screen directions and converts between them and vectors, with quarter-turn
 * rotations and axis tests. FromVector2 buckets an angle into four sectors. Each extension method
 * maps a member through a switch. The default branch is reached only by an out-of-range cast
 * value; it logs an error and returns a fallback.
 */
using UnityEngine;

namespace TorvaLix
{
    public enum Direction4
    {
        Up,
        Down,
        Left,
        Right
    }

    public static class Direction4Utils
    {
        public static Direction4 FromVector2(Vector2 vector)
        {
            var angle = vector.Angle();
            // Each sector includes its upper bound and excludes its lower one: exactly 45 gives
            // Right, 135 Up, 225 Left and 315 Down. Anything above 315, and anything at or below
            // 45 including negatives, gives Right.
            if (angle > 315f || angle <= 45f)
            {
                return Direction4.Right;
            }
            else if (angle <= 135)
            {
                return Direction4.Up;
            }
            else if (angle <= 225)
            {
                return Direction4.Left;
            }
            else
            {
                return Direction4.Down;
            }
        }
    }

    public static class Direction4Extensions
    {
        /// <summary>
        /// Returns an axis-aligned vector of the given length with Up along +y, so Up.ToVector2(2)
        /// is (0, 2); a negative length points the other way.
        /// </summary>
        public static Vector2 ToVector2(this Direction4 direction, float length = 1.0f)
        {
            switch (direction)
            {
                case Direction4.Down:
                    return new Vector2(0, -length);

                case Direction4.Left:
                    return new Vector2(-length, 0);

                case Direction4.Right:
                    return new Vector2(length, 0);

                case Direction4.Up:
                    return new Vector2(0, length);

                default:
                    Debug.LogErrorFormat("Unhandled enum value: {0}", direction);
                    return new Vector2(0, 0);
            }
        }

        /// <summary>
        /// For each named member this equals two Clockwise steps.
        /// </summary>
        public static Direction4 Opposite(this Direction4 direction)
        {
            switch (direction)
            {
                case Direction4.Down:
                    return Direction4.Up;

                case Direction4.Left:
                    return Direction4.Right;

                case Direction4.Right:
                    return Direction4.Left;

                case Direction4.Up:
                    return Direction4.Down;

                default:
                    Debug.LogErrorFormat("Unhandled enum value: {0}", direction);
                    return Direction4.Down;
            }
        }

        /// <summary>
        /// Steps a quarter turn clockwise with Up at +y: Up, Right, Down, Left, then back to Up;
        /// CounterClockwise walks the same cycle backwards.
        /// </summary>
        public static Direction4 Clockwise(this Direction4 direction)
        {
            switch (direction)
            {
                case Direction4.Down:
                    return Direction4.Left;

                case Direction4.Left:
                    return Direction4.Up;

                case Direction4.Right:
                    return Direction4.Down;

                case Direction4.Up:
                    return Direction4.Right;

                default:
                    Debug.LogErrorFormat("Unhandled enum value: {0}", direction);
                    return Direction4.Down;
            }
        }

        public static Direction4 CounterClockwise(this Direction4 direction)
        {
            switch (direction)
            {
                case Direction4.Down:
                    return Direction4.Right;

                case Direction4.Left:
                    return Direction4.Down;

                case Direction4.Right:
                    return Direction4.Up;

                case Direction4.Up:
                    return Direction4.Left;

                default:
                    Debug.LogErrorFormat("Unhandled enum value: {0}", direction);
                    return Direction4.Down;
            }
        }

        /// <summary>
        /// Exactly one of IsHorizontal and IsVertical is true for each named member; both are false
        /// for an out-of-range value.
        /// </summary>
        public static bool IsHorizontal(this Direction4 direction)
        {
            return direction == Direction4.Left || direction == Direction4.Right;
        }

        public static bool IsVertical(this Direction4 direction)
        {
            return direction == Direction4.Up || direction == Direction4.Down;
        }
    }
}
