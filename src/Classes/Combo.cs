/*
 * Holds one combo as a fixed record: start and stop coordinates, its kind, a color code and a
 * length. The constructor sets all five once, and they are read back through get-only properties
 * that have no setters.
 */
namespace Classes
{
    using System;

    internal class Combo
    {
        private Coord start;
        private Coord stop;
        private Enums.ComboEnum type;
        private int colorCode;
        private int length;

        internal Coord Start
        {
            get
            {
                return this.start;
            }
        }

        internal Coord Stop
        {
            get
            {
                return this.stop;
            }
        }

        internal int ColorCode
        {
            get
            {
                return this.colorCode;
            }
        }

        internal int Length
        {
            get
            {
                return this.length;
            }
        }

        internal Enums.ComboEnum Type
        {
            get
            {
                return this.type;
            }
        }

        /// <summary>
        /// Stores each argument as given, without checks, so the caller must keep start, stop and
        /// comboLength consistent; null coordinates are accepted.
        /// </summary>
        public Combo(Coord startCoord, Coord endCoord, Enums.ComboEnum comboType, int code, int comboLength)
        {
            this.start = startCoord;
            this.stop = endCoord;
            this.type = comboType;
            this.colorCode = code;
            this.length = comboLength;
        }
    }
}
