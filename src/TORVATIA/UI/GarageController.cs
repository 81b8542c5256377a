/*
 * A Unity component that sends three static slot prices to its serialized garage slots whenever it
 * is enabled and creates a yes/no message box on Start; other code reaches it through a lazily
 * found static instance.
 */
using UnityEngine;
using DG.Tweening;

namespace TORVATIA.UI {
    public class GarageController : MonoBehaviour {
        public YesNoMessageBox yesNoMessageBox;

        private static GarageController _instance;

        [SerializeField] GarageSlot slot1, slot2, slot3;

		/// <summary>
		/// Changing these prices reaches the slots only at the next OnEnable.
		/// </summary>
		public static int GarageSlot1Price = 1500, GarageSlot2Price = 4000, GarageSlot3Price = 10000;

        public static GarageController Instance
		{
			get
			{
				// Unity's overloaded null check also triggers a fresh scene search after the
				// cached object is destroyed.
				if (_instance == null)
				{
					_instance = FindObjectOfType<GarageController> ();
				}
				return GarageController._instance;
			}
		}

		void OnEnable () {
			UpdateSlotPrices ();
		}

		void Start () {
			yesNoMessageBox = YesNoMessageBox.Instantiate (new Vector3 (0, 1, -21), null);
			yesNoMessageBox.transform.position = new Vector3 (0, 1, -21);
		}
			
		void Update () {

		}

		void UpdateSlotPrices () {
			slot1.UpdateSlotPrice (GarageSlot1Price);
			slot2.UpdateSlotPrice (GarageSlot2Price);
			slot3.UpdateSlotPrice (GarageSlot3Price);
		}
    }
}
