using System;
using System.Collections.Generic;
using TORVATIA;
using UnityEngine;

namespace RC.CarElement
{
    /// <summary>
    /// A rover part. Its matrix lists the other cells of the constructor's grid it covers, as
    /// offsets from its own cell (Xoffset in columns, Yoffset in rows, rows counted downward).
    /// </summary>
    public class Part : MonoBehaviour
    {
        [Serializable]
        public class PartInfo
        {
            public CoreDataShop.PartType Type;
        }

        [Serializable]
        public class PartMatrixCell
        {
            public int Xoffset;
            public int Yoffset;

            public PartMatrixCell(int xOffset, int yOffset)
            {
                Xoffset = xOffset;
                Yoffset = yOffset;
            }

            /// <summary>
            /// The cell turned with the part: rotation in degrees, counter-clockwise as Unity
            /// turns, in steps of 90. E.g. the cell right of the part, (1, 0), turned by 90 is the
            /// cell above it, (0, -1).
            /// </summary>
            public PartMatrixCell GetCellByRotation(float rotation, PartMatrixCell cell)
            {
                int x = cell.Xoffset;
                int y = cell.Yoffset;
                int steps = ((int)Math.Round(rotation / 90f) % 4 + 4) % 4;
                for (int i = 0; i < steps; i++)
                {
                    int turnedX = y;
                    y = -x;
                    x = turnedX;
                }
                return new PartMatrixCell(x, y);
            }
        }

        public PartInfo Info = new PartInfo();

        public List<PartMatrixCell> PartMatrix = new List<PartMatrixCell>();
    }
}
