using UnityEngine;

namespace TORVATIA.SDK
{
    /// <summary>
    /// Base of the scene's SDK components. Init starts the SDK's manager from its prefab and sets
    /// WasInit, so later calls do nothing.
    /// </summary>
    public abstract class BaseSDK : MonoBehaviour
    {
        public bool WasInit { get; set; }

        public abstract void Init();
    }
}
