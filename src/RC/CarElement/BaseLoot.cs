using System.Collections.Generic;
using UnityEngine;

namespace RC.CarElement
{
    /// <summary>
    /// Loot lying on the track. A taken loot hides itself; ActivateLootsOfType puts every loot of
    /// a type back, e.g. the batteries after a restart from a checkpoint.
    /// </summary>
    public class BaseLoot : MonoBehaviour
    {
        public enum LootType
        {
            Coin,
            Battary,
            Crystal,
        }

        /// <summary>
        /// Every loot of the level, hidden ones included (a scene search would miss them).
        /// </summary>
        private static readonly List<BaseLoot> allLoots = new List<BaseLoot>();

        [SerializeField]
        private LootType lootType;

        private void Awake()
        {
            allLoots.Add(this);
        }

        private void OnDestroy()
        {
            allLoots.Remove(this);
        }

        public static void ActivateLootsOfType(LootType type)
        {
            foreach (BaseLoot loot in allLoots)
            {
                if (loot.lootType == type)
                    loot.gameObject.SetActive(true);
            }
        }
    }
}
