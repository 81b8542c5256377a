using UnityEngine;

namespace TORVATIA
{
    public class GameLoaderController : MonoBehaviour
    {
        /// <summary>
        /// Seconds the loader screen stays before the services that wait for it start.
        /// </summary>
        public const float COOLDOWN_LOADER_TIME = 3f;
    }
}
