using UnityEngine;

namespace TORVATIA.UI
{
    /// <summary>
    /// One slot of the garage; it shows the price of buying it.
    /// </summary>
    public class GarageSlot : MonoBehaviour
    {
        [SerializeField]
        private tk2dTextMesh priceMesh;

        public void UpdateSlotPrice(int price)
        {
            if (priceMesh == null)
                priceMesh = gameObject.AddComponent<tk2dTextMesh>();

            priceMesh.text = TextFormatter.FormatNumber(price);
            priceMesh.Commit();
        }
    }
}
