/*
 * Represents a zero-based grid position with value equality on X and Y and a one-based display
 * string.
 */
namespace Classes
{
    using System;

    internal class Coord : IEquatable<Coord>
    {
        private int x;
        private int y;

        public int X
        {
            get
            {
                return this.x;
            }
        }

        public int Y
        {
            get
            {
                return this.y;
            }
        }

        public string Text
        {
            get
            {
                // Adds one to each axis for display, so Coord(0, 2) reads "(1, 3)".
                return "(" + (this.x + 1) + ", " + (this.y + 1) + ")";
            }
        }

        public Coord(int xCoord, int yCoord)
        {
            this.x = xCoord;
            this.y = yCoord;
        }

        /// <summary>
        /// Returns true only for a non-null Coord with matching X and Y.
        /// </summary>
        public bool Equals(Coord other)
        {
            if (other != null && other.X == this.X && other.Y == this.Y)
            {
                return true;
            }
            return false;
        }
    }
}
