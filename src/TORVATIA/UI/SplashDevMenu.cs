using UnityEngine;

namespace TORVATIA.UI
{
    /// <summary>
    /// Developer menu. Its switch decides whether the game's scripts print their debug lines; it is
    /// on by default, so the log tells what the game does.
    /// </summary>
    public class SplashDevMenu : MonoBehaviour
    {
        public static bool isLogDebugInfo = true;
    }
}
