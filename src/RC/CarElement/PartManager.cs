using System;
using System.Collections.Generic;
using TORVATIA;
using UnityEngine;

namespace RC.CarElement
{
    /// <summary>
    /// The part prefabs of the game, one per part type.
    /// </summary>
    [Serializable]
    public class PartManager
    {
        public List<Part> PartPrefabs = new List<Part>();

        public Part GetPartPref(CoreDataShop.PartType type)
        {
            foreach (Part part in PartPrefabs)
            {
                if (part.Info.Type == type)
                    return part;
            }
            Debug.LogError("PartManager.GetPartPref : no prefab for part " + type);
            return null;
        }
    }
}
