/*
 * Defines a fixed set of three rotation values, each pairing a text name with an integer index.
 * The constructor is private, so the three static instances are the only ones that exist and can
 * be compared by reference. ForName and ForIndex map either key back to the shared instance and
 * throw ArgumentOutOfRangeException for anything else.
 */
using System;

namespace Map.Objects.Static
{
    public sealed class StaticObjectRotation
    {
        private const string REGULAR_NAME = "regular";
        private const string ROTATED_NAME = "rotated";
        private const string CORNER_NAME = "corner";

        private const int REGULAR_INDEX = 0;
        private const int ROTATED_INDEX = 1;
        /// <summary>
        /// Corner sits outside the 0/1 pair used by Regular and Rotated, so ForIndex(-1) yields
        /// Corner.
        /// </summary>
        private const int CORNER_INDEX = -1;

        public static readonly StaticObjectRotation Regular = new StaticObjectRotation(REGULAR_NAME, REGULAR_INDEX);
        public static readonly StaticObjectRotation Rotated = new StaticObjectRotation(ROTATED_NAME, ROTATED_INDEX);
        public static readonly StaticObjectRotation Corner = new StaticObjectRotation(CORNER_NAME,  CORNER_INDEX);

        public string Name { get; private set; }
        public int Index { get; private set; }

        private StaticObjectRotation(string name, int index)
        {
            Name = name;
            Index = index;
        }

        public static StaticObjectRotation ForName(string name)
        {
            // String switches match exactly and are case-sensitive, so "Regular" or a null name
            // falls through to the throwing default.
            switch (name)
            {
                case REGULAR_NAME: return Regular;
                case ROTATED_NAME: return Rotated;
                case CORNER_NAME: return Corner;
                default:
                    string message = string.Format("unsupported rotation name: {0}", name);
                    throw new ArgumentOutOfRangeException(message);
            }
        }
        
        public static StaticObjectRotation ForIndex(int index)
        {
            switch (index)
            {
                case REGULAR_INDEX: return Regular;
                case ROTATED_INDEX: return Rotated;
                case CORNER_INDEX: return Corner;
                default:
                    string message = string.Format("unsupported rotation index: {0}", index);
                    throw new ArgumentOutOfRangeException(message);
            }
        }
    }
}
