using UnityEngine;

namespace RC.CarElement
{
    /// <summary>
    /// The joint that holds the cabin's roof. EnableRoofJoint tells whether the roof is still on;
    /// SwitchRoof puts the roof on or takes it off.
    /// </summary>
    public class RoofJoint : MonoBehaviour
    {
        public static bool EnableRoofJoint = true;

        [SerializeField]
        private GameObject roof;

        /// <summary>
        /// Without a roof set in the inspector the joint's own object is the roof.
        /// </summary>
        public void SwitchRoof(bool enable)
        {
            (roof == null ? gameObject : roof).SetActive(enable);
        }
    }
}
