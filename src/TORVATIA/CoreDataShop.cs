using System;
using System.Collections.Generic;
using RC.DataItem;
using TORVATIA.Level;

namespace TORVATIA
{
    /// <summary>
    /// Shop and level data: the loaded level's configuration, every level's info, the part types
    /// and the purchases.
    /// </summary>
    public static class CoreDataShop
    {
        /// <summary>
        /// The values are the ids that rover strings and tournament settings use.
        /// </summary>
        public enum PartType
        {
            none                = 0,
            Locked              = 1,
            cabin               = 2,
            wheel_base          = 3,
            turbine             = 4,
            battery_base        = 5,
            battery_accumulator = 6,
            battery_starterpack = 7,
            tank_bigfoot        = 8,
            battery_halloween   = 9,
            battery_snowmobile  = 10,
            battery_carbon      = 11,
            battery_spXmas      = 12,
        }

        public enum PurchaseType
        {
            WATCH_VIDEO,
        }

        /// <summary>
        /// A purchase's amount; each change raises onUpdate so the screens showing it refresh.
        /// </summary>
        public class Purchase
        {
            public event EventHandler onUpdate;

            private int count;

            public Purchase(int count)
            {
                this.count = count;
            }

            public int Count
            {
                get { return count; }
                set
                {
                    count = value;
                    if (onUpdate != null)
                    {
                        onUpdate(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Null between levels; LevelInitial sets it when a level scene is in.
        /// </summary>
        public static LevelConfigurations LevelConfig;

        /// <summary>
        /// Filled by each LevelInfo on Awake, under its LevelName.
        /// </summary>
        public static Dictionary<LevelName, LevelInfo> AllLevelsInfo = new Dictionary<LevelName, LevelInfo>();

        public static Dictionary<PurchaseType, Purchase> Purchases = new Dictionary<PurchaseType, Purchase>
        {
            { PurchaseType.WATCH_VIDEO, new Purchase(50) },
        };
    }
}
