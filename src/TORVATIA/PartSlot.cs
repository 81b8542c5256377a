using System;
using System.Collections.Generic;

namespace TORVATIA
{
    /// <summary>
    /// One cell of the constructor's grid (row PosI, column PosJ) and the part placed in it, with
    /// the sides where that part can be joined to its neighbours.
    /// </summary>
    public class PartSlot
    {
        [Flags]
        public enum Sides
        {
            None   = 0,
            Top    = 1,
            Right  = 2,
            Bottom = 4,
            Left   = 8,
            All    = Top | Right | Bottom | Left,
        }

        public event Action<PartSlot> WasUpdated;

        /// <summary>
        /// The other grid cells the part covers, from its part matrix.
        /// </summary>
        public List<PartSlot> allChildSlots = new List<PartSlot>();

        /// <summary>
        /// Marks a slot already visited by a search over the grid.
        /// </summary>
        public bool IsCovered;

        public PartSlot(int i, int j)
        {
            PosI = i;
            PosJ = j;
            CurrentPartType = CoreDataShop.PartType.none;
        }

        public int PosI { get; private set; }
        public int PosJ { get; private set; }
        public CoreDataShop.PartType CurrentPartType { get; private set; }
        public float GetRotatePosition { get; private set; }

        /// <summary>
        /// The part's connectors, turned with the part.
        /// </summary>
        public Sides Connectors { get; private set; }

        /// <summary>
        /// Places a part (rotation in degrees, counter-clockwise, in steps of 90). The listeners
        /// hear of it when sendUpdate is set; a build being restored passes false.
        /// </summary>
        public void SetType(CoreDataShop.PartType type, Sides connectors, float rotatePosition, bool sendUpdate)
        {
            CurrentPartType = type;
            GetRotatePosition = rotatePosition;
            int steps = ((int)Math.Round(rotatePosition / 90f) % 4 + 4) % 4;
            int sides = (int)connectors;
            for (int i = 0; i < steps; i++)
            {
                // A quarter turn: right goes to top, top to left, left to bottom, bottom to right.
                sides = ((sides >> 1) | ((sides & 1) << 3)) & (int)Sides.All;
            }
            Connectors = (Sides)sides;

            if (sendUpdate && WasUpdated != null)
                WasUpdated(this);
        }
    }
}
