using System.Collections.Generic;
using UnityEngine;

namespace TORVATIA
{
    /// <summary>
    /// The constructor's view: the part buttons the game mode offers, the arrow pointing the
    /// player to one of them, and the rover's centre of mass over the grid.
    /// </summary>
    public class BuildAreaUIView : MonoBehaviour
    {
        [SerializeField]
        private Transform partButtonArrow;

        /// <summary>
        /// The part whose button the arrow points to.
        /// </summary>
        public CoreDataShop.PartType ArrowPartType { get; private set; }

        /// <summary>
        /// The part buttons and how many of each part; null when the mode offers none.
        /// </summary>
        public Dictionary<CoreDataShop.PartType, int> PartButtons { get; private set; }

        /// <summary>
        /// In grid cells: x is the column, y the row (row 0 on top). Every cell a part covers
        /// weighs the same.
        /// </summary>
        public Vector3 CenterOfMass { get; private set; }

        /// <summary>
        /// Runs once GameModeManager's Awake and the inspector have set what the mode reads: the
        /// mode builds RoverDataModel's grid, and each changed slot is handed back to it to save.
        /// </summary>
        private void Start()
        {
            RoverDataModel model = GameMode.Instance.RoverDataModel.GetComponent<RoverDataModel>();
            PartButtons = CoreData.gameMode.InitPartBtn();
            CoreData.gameMode.InitConstructionZone(model.ConstructionZone,
                slot => CoreData.gameMode.SaveConstructionZone(model.ConstructionZone, slot));
        }

        public void SetArrowToPartButton(CoreDataShop.PartType type)
        {
            ArrowPartType = type;
            if (partButtonArrow != null)
                partButtonArrow.gameObject.SetActive(true);
        }

        public void UpdateCenterOfMass()
        {
            RoverDataModel model = GameMode.Instance.RoverDataModel.GetComponent<RoverDataModel>();
            float columns = 0f, rows = 0f;
            int cells = 0;
            foreach (PartSlot slot in model.ConstructionZone)
            {
                if (slot == null || slot.CurrentPartType == CoreDataShop.PartType.none || slot.CurrentPartType == CoreDataShop.PartType.Locked)
                    continue;
                columns += slot.PosJ;
                rows += slot.PosI;
                cells++;
                foreach (PartSlot child in slot.allChildSlots)
                {
                    columns += child.PosJ;
                    rows += child.PosI;
                    cells++;
                }
            }
            CenterOfMass = cells == 0 ? Vector3.zero : new Vector3(columns / cells, rows / cells, 0f);
        }
    }
}
