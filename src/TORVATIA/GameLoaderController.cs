using UnityEngine;

namespace TORVATIA
{
    /// <summary>
    /// On the loader object: counts each start of the game.
    /// </summary>
    public class GameLoaderController : MonoBehaviour
    {
        /// <summary>
        /// Seconds the loader screen stays before the services that wait for it start.
        /// </summary>
        public const float COOLDOWN_LOADER_TIME = 3f;

        private void Awake()
        {
            CoreData.MainData.CountOfStartingGame++;
        }
    }
}
