using System.Collections.Generic;
using TORVATIA;
using UnityEngine;

namespace RC.CarElement
{
    /// <summary>
    /// The rover's parts and how many of each type still work. A checkpoint keeps a copy of the
    /// counts, so a restart from it gives the parts back.
    /// </summary>
    public class RoverImpact : MonoBehaviour
    {
        public static List<Part> AllRoverParts = new List<Part>();
        public static Dictionary<CoreDataShop.PartType, int> countOfActivePart = new Dictionary<CoreDataShop.PartType, int>();
        public static Dictionary<CoreDataShop.PartType, int> checkPointSavedcountOfActivePart = new Dictionary<CoreDataShop.PartType, int>();

        public static int GetCountOfActivePart(CoreDataShop.PartType type)
        {
            int count;
            return countOfActivePart.TryGetValue(type, out count) ? count : 0;
        }
    }
}
