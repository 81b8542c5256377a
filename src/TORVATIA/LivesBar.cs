using UnityEngine;

namespace TORVATIA
{
    /// <summary>
    /// The bar of the daily challenge's lives, placed in the car controls and in the UI elements.
    /// </summary>
    public class LivesBar : MonoBehaviour
    {
    }
}
