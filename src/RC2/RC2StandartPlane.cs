/*
 * A tk2d UI plane that forwards its tk2dUIItem's press and release to inspector-set UnityEvents,
 * plays a sound effect on click, and hands entering and leaving to an opening/closing animation.
 * Awake finds the item if none is assigned, and OnEnable/OnDisable attach and detach the three
 * handlers so they run only while the component is active.
 */
using TORVATIA.UI;
using RC2.UI;
using TORVATIA;
using UnityEngine;

namespace RC2
{
    [RequireComponent(typeof(tk2dUIItem))]
    public class RC2StandartPlane : TORVATIA.UI.BasePlane
    {
        [Header("RC2StandartPlane")]
        [SerializeField]
        protected float border;

        public override float Border
        {
            get
            {
                return border;
            }
        }

        [SerializeField]
        protected DOEOpeningClosing openCloseAnimation;

        [SerializeField]
        protected UnityEngine.Events.UnityEvent onUp;
        [SerializeField]
        protected UnityEngine.Events.UnityEvent onDown;

        [SerializeField]
        protected tk2dUIItem item;

        public override void OnEnter()
        {
            openCloseAnimation.Open();
        }

        public override void OnExit()
        {
            openCloseAnimation.Close();
        }

        /// <summary>
        /// Defaults to Click_base; the clickType property reads and writes this field, and
        /// onClickAction passes it to AudioManager.PlayFx.
        /// </summary>
        TORVATIA.AudioManager.ClipNameID clickTypeCache = TORVATIA.AudioManager.ClipNameID.Click_base;
        public TORVATIA.AudioManager.ClipNameID clickType
        {
            get { return clickTypeCache; }
            set { clickTypeCache = value; }
        }

        protected virtual void Awake()
        {
            // Falls back to the item on this GameObject, which RequireComponent guarantees, before
            // OnEnable uses it.
            if (item == null)
            {
                item = GetComponent<tk2dUIItem>();
            }
        }

        protected virtual void OnEnable()
        {
            item.OnDown += onDownAction;
            item.OnUp += onUpAction;
            item.OnClick += onClickAction;
        }

        protected virtual void OnDisable()
        {
            // Removes the delegates added in OnEnable, so a disabled plane ignores input and
            // re-enabling adds no duplicate handlers.
            item.OnDown -= onDownAction;
            item.OnUp -= onUpAction;
            item.OnClick -= onClickAction;
        }

        private void onDownAction()
        {
            onDown.Invoke();
        }

        private void onUpAction()
        {
            onUp.Invoke();
        }

        private void onClickAction()
        {
            AudioManager.PlayFx( clickType );
        }
    }
}
