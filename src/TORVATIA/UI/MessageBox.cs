using RC.Currency;
using UnityEngine;

namespace TORVATIA.UI
{
    /// <summary>
    /// The message box telling the player a price. The object stays in the scene; its window is
    /// shown on demand.
    /// </summary>
    public class MessageBox : MonoBehaviour
    {
        public static MessageBox instance;

        [SerializeField]
        private GameObject window;
        [SerializeField]
        private tk2dTextMesh messageMesh;

        /// <summary>
        /// The price the box shows.
        /// </summary>
        public CurrencyItem ShownItem { get; private set; }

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
        /// Without a window set in the inspector the whole object is the window, and the text
        /// goes to a mesh on it.
        /// </summary>
        public void showMessageBox(CurrencyItem item)
        {
            ShownItem = item;
            if (messageMesh == null)
                messageMesh = gameObject.AddComponent<tk2dTextMesh>();
            messageMesh.text = TextFormatter.FormatNumber(item.Money) + (item.CurrencyType == CurrencyType.COINS ? TextPresets.COINS : TextPresets.CRYSTALS);
            messageMesh.Commit();

            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("MessageBox.showMessageBox : " + messageMesh.text);

            (window == null ? gameObject : window).SetActive(true);
        }
    }
}
