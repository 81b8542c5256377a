using System;
using System.Collections.Generic;

namespace TORVATIA.RoverPart
{
    public enum PartCategory
    {
        Cabin,
        Wheel,
        Engine,
        Energy,
    }

    /// <summary>
    /// The rover parts of the game, sorted by category. Every part type but none and Locked (which
    /// mark grid cells, not parts) is listed once.
    /// </summary>
    public static class GamePartData
    {
        public static readonly Dictionary<PartCategory, List<CoreDataShop.PartType>> AllParts = buildAllParts();

        private static Dictionary<PartCategory, List<CoreDataShop.PartType>> buildAllParts()
        {
            Dictionary<PartCategory, List<CoreDataShop.PartType>> parts = new Dictionary<PartCategory, List<CoreDataShop.PartType>>();
            foreach (PartCategory category in Enum.GetValues(typeof(PartCategory)))
            {
                parts[category] = new List<CoreDataShop.PartType>();
            }
            foreach (CoreDataShop.PartType type in Enum.GetValues(typeof(CoreDataShop.PartType)))
            {
                if (type != CoreDataShop.PartType.none && type != CoreDataShop.PartType.Locked)
                    parts[CategoryOf(type)].Add(type);
            }
            return parts;
        }

        /// <summary>
        /// The category follows the type's name: batteries and tanks hold energy, wheels roll,
        /// turbines push.
        /// </summary>
        public static PartCategory CategoryOf(CoreDataShop.PartType type)
        {
            string name = type.ToString();
            if (type == CoreDataShop.PartType.cabin)
                return PartCategory.Cabin;
            if (name.StartsWith("wheel"))
                return PartCategory.Wheel;
            if (name.StartsWith("battery") || name.StartsWith("tank"))
                return PartCategory.Energy;
            return PartCategory.Engine;
        }
    }
}
