using System.Collections.Generic;
using TORVATIA.RoverPart;
using UnityEngine;

namespace TORVATIA
{
    /// <summary>
    /// The rover being built: a grid of 5 rows (row 0 on top) by 10 columns of part slots, the
    /// parts used from the stock, and the connections between neighbouring parts. Two parts are
    /// joined when they touch and both have a connector on the touching sides; the cells a part
    /// covers besides its own (its child slots) join on every side.
    /// </summary>
    public class RoverDataModel : MonoBehaviour
    {
        public const int ROWS = 5;
        public const int COLUMNS = 10;
        private const int CABIN_ROW = 2;
        private const int CABIN_COLUMN = 4;

        private static readonly int[] rowStep = { -1, 0, 1, 0 };
        private static readonly int[] columnStep = { 0, 1, 0, -1 };
        private static readonly PartSlot.Sides[] stepSide = { PartSlot.Sides.Top, PartSlot.Sides.Right, PartSlot.Sides.Bottom, PartSlot.Sides.Left };

        /// <summary>
        /// The grid the game mode fills (InitConstructionZone) and the checks read.
        /// </summary>
        public readonly PartSlot[,] ConstructionZone = new PartSlot[ROWS, COLUMNS];

        private readonly Dictionary<CoreDataShop.PartType, int> usedParts = new Dictionary<CoreDataShop.PartType, int>();

        /// <summary>
        /// Places the cabin at its default cell, as a change of the build: the slots' listeners
        /// hear of it.
        /// </summary>
        public void SetCabinPosition()
        {
            placeCabin(CABIN_ROW, CABIN_COLUMN, true);
        }

        /// <summary>
        /// Puts the cabin of a build being restored at the cell, creating its slot when the grid
        /// has none there.
        /// </summary>
        public void SetCabinPosition(int i, int j)
        {
            placeCabin(i, j, false);
        }

        /// <summary>
        /// A cabin found elsewhere in the grid is taken away: a rover has one.
        /// </summary>
        private void placeCabin(int i, int j, bool sendUpdate)
        {
            foreach (PartSlot slot in ConstructionZone)
            {
                if (slot != null && slot.CurrentPartType == CoreDataShop.PartType.cabin && (slot.PosI != i || slot.PosJ != j))
                    slot.SetType(CoreDataShop.PartType.none, PartSlot.Sides.None, 0f, sendUpdate);
            }
            if (ConstructionZone[i, j] == null)
                ConstructionZone[i, j] = new PartSlot(i, j);
            ConstructionZone[i, j].SetType(CoreDataShop.PartType.cabin, GetPartSideConnectors(CoreDataShop.PartType.cabin), 0f, sendUpdate);
        }

        /// <summary>
        /// Wheels are joined from above only; every other part on all four sides.
        /// </summary>
        public PartSlot.Sides GetPartSideConnectors(CoreDataShop.PartType type)
        {
            if (type == CoreDataShop.PartType.none || type == CoreDataShop.PartType.Locked)
                return PartSlot.Sides.None;
            return GamePartData.CategoryOf(type) == PartCategory.Wheel ? PartSlot.Sides.Top : PartSlot.Sides.All;
        }

        public void UsePart(CoreDataShop.PartType type)
        {
            usedParts[type] = GetCountOfUsedPart(type) + 1;
        }

        public int GetCountOfUsedPart(CoreDataShop.PartType type)
        {
            int count;
            return usedParts.TryGetValue(type, out count) ? count : 0;
        }

        public PartSlot GetPartSlot(int row, int column)
        {
            return ConstructionZone[row, column];
        }

        /// <summary>
        /// Whether the part in the slot reaches the cabin through joined parts.
        /// </summary>
        public bool FindCabin(PartSlot slot)
        {
            PartSlot[,] owners = getOwners();
            PartSlot start = owners[slot.PosI, slot.PosJ];
            if (start == null)
                return false;

            foreach (PartSlot cell in ConstructionZone)
            {
                if (cell != null)
                    cell.IsCovered = false;
            }
            Queue<PartSlot> queue = new Queue<PartSlot>();
            start.IsCovered = true;
            queue.Enqueue(start);
            while (queue.Count > 0)
            {
                PartSlot part = queue.Dequeue();
                if (part.CurrentPartType == CoreDataShop.PartType.cabin)
                    return true;
                foreach (PartSlot next in getJoinedParts(part, owners))
                {
                    if (!next.IsCovered)
                    {
                        next.IsCovered = true;
                        queue.Enqueue(next);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The count of parts joined to the part in the slot.
        /// </summary>
        public int GetNumberOfConnections(PartSlot slot)
        {
            PartSlot[,] owners = getOwners();
            PartSlot part = owners[slot.PosI, slot.PosJ];
            return part == null ? 0 : getJoinedParts(part, owners).Count;
        }

        private static bool isPart(PartSlot slot)
        {
            return slot != null && slot.CurrentPartType != CoreDataShop.PartType.none && slot.CurrentPartType != CoreDataShop.PartType.Locked;
        }

        /// <summary>
        /// For each grid cell, the slot of the part covering it.
        /// </summary>
        private PartSlot[,] getOwners()
        {
            PartSlot[,] owners = new PartSlot[ROWS, COLUMNS];
            foreach (PartSlot slot in ConstructionZone)
            {
                if (!isPart(slot))
                    continue;
                owners[slot.PosI, slot.PosJ] = slot;
                foreach (PartSlot child in slot.allChildSlots)
                {
                    if (child != null)
                        owners[child.PosI, child.PosJ] = slot;
                }
            }
            return owners;
        }

        private List<PartSlot> getJoinedParts(PartSlot part, PartSlot[,] owners)
        {
            List<PartSlot> cells = new List<PartSlot>(part.allChildSlots);
            cells.Add(part);
            List<PartSlot> joined = new List<PartSlot>();
            foreach (PartSlot cell in cells)
            {
                if (cell == null)
                    continue;
                for (int step = 0; step < 4; step++)
                {
                    int row = cell.PosI + rowStep[step];
                    int column = cell.PosJ + columnStep[step];
                    if (row < 0 || row >= ROWS || column < 0 || column >= COLUMNS)
                        continue;
                    PartSlot other = owners[row, column];
                    if (other == null || other == part || joined.Contains(other))
                        continue;
                    if (hasConnector(cell, part, step) && hasConnector(ConstructionZone[row, column], other, (step + 2) % 4))
                        joined.Add(other);
                }
            }
            return joined;
        }

        private static bool hasConnector(PartSlot cell, PartSlot part, int step)
        {
            return cell != part || (part.Connectors & stepSide[step]) != 0;
        }
    }
}
