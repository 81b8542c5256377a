using UnityEngine;

namespace TORVATIA.UI
{
    /// <summary>
    /// A message box with yes and no buttons, created where it is needed.
    /// </summary>
    public class YesNoMessageBox : MonoBehaviour
    {
        /// <summary>
        /// Creates a box at the given world position under the given parent (none: the scene's
        /// root).
        /// </summary>
        public static YesNoMessageBox Instantiate(Vector3 position, Transform parent)
        {
            GameObject go = new GameObject("YesNoMessageBox");
            go.transform.SetParent(parent, false);
            go.transform.position = position;
            return go.AddComponent<YesNoMessageBox>();
        }
    }
}
