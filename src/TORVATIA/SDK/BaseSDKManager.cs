using UnityEngine;

namespace TORVATIA.SDK
{
    /// <summary>
    /// Base of the SDK managers cloned by their BaseSDK. InitWasSuccess is set as the last step
    /// of a manager's init, so its static WasInit stays false until then.
    /// </summary>
    public class BaseSDKManager : MonoBehaviour
    {
        public bool InitWasSuccess { get; set; }
    }
}
