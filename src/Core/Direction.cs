using System;
using System.Numerics;

namespace Core
{
    /// <summary>
    /// The sides of a tile. Up is towards larger y and Right towards larger x.
    /// </summary>
    [Flags]
    public enum Direction
    {
        Left = 1,
        Right = 2,
        Up = 4,
        Down = 8
    }

    /// <summary>
    /// Counts the sides set in a Direction and tells whether they face each other.
    /// </summary>
    public static class DirectionExtensions
    {
        public static int Count(this Direction direction)
        {
            return BitOperations.PopCount((uint)direction);
        }

        /// <summary>True when the sides set are exactly Left and Right, or Up and Down.</summary>
        public static bool Opposites(this Direction direction)
        {
            return direction == (Direction.Left | Direction.Right) || direction == (Direction.Up | Direction.Down);
        }
    }
}
