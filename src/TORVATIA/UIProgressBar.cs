using UnityEngine;

namespace TORVATIA
{
    /// <summary>
    /// A progress bar of the constructor's UI (the rover mass indicator). The game modes only show
    /// or hide it.
    /// </summary>
    public class UIProgressBar : MonoBehaviour
    {
    }
}
