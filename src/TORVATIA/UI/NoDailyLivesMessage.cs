using UnityEngine;

namespace TORVATIA.UI
{
    /// <summary>
    /// The message shown when the daily challenge has no attempts left. The object stays in the
    /// scene; its window is shown on demand.
    /// </summary>
    public class NoDailyLivesMessage : MonoBehaviour
    {
        public static NoDailyLivesMessage instance;

        [SerializeField]
        private GameObject window;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        /// <summary>
        /// Without a window set in the inspector the whole object is the window.
        /// </summary>
        public void ShowMessage()
        {
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("NoDailyLivesMessage.ShowMessage : no daily attempts left");

            (window == null ? gameObject : window).SetActive(true);
        }
    }
}
