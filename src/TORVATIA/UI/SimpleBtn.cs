using System;
using UnityEngine;

namespace TORVATIA.UI
{
    /// <summary>
    /// A button over a tk2d UI item: a click on the item raises OnButtonClick with the button as
    /// sender. Its first sprite is the one the button shows at rest.
    /// </summary>
    public class SimpleBtn : MonoBehaviour
    {
        public event Action<object> OnButtonClick;

        [SerializeField]
        private tk2dUIItem uiItem;
        [SerializeField]
        private tk2dBaseSprite sprite;
        [SerializeField]
        private int firstSpriteID;

        /// <summary>
        /// Setting it shows the new sprite at once.
        /// </summary>
        public int btnFirstSpriteID
        {
            get { return firstSpriteID; }
            set
            {
                firstSpriteID = value;
                if (sprite != null)
                    sprite.SetSprite(firstSpriteID);
            }
        }

        /// <summary>
        /// Without an item set in the inspector the button uses the one on its own object.
        /// </summary>
        private void Awake()
        {
            if (uiItem == null)
                uiItem = GetComponent<tk2dUIItem>();
            if (uiItem == null)
                uiItem = gameObject.AddComponent<tk2dUIItem>();
        }

        private void OnEnable()
        {
            uiItem.OnClick += onItemClick;
        }

        private void OnDisable()
        {
            uiItem.OnClick -= onItemClick;
        }

        private void onItemClick()
        {
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("SimpleBtn.onItemClick : " + name);

            if (OnButtonClick != null)
                OnButtonClick(this);
        }
    }
}
