using DG.Tweening;
using UnityEngine;

namespace RC2.UI
{
    /// <summary>
    /// Opening and closing animation of a menu element: opening scales the target up to
    /// openedScale, closing scales it back to closedScale. The state is kept, so opening twice
    /// plays once.
    /// </summary>
    public class DOEOpeningClosing : MonoBehaviour
    {
        [SerializeField]
        private Transform target;
        [SerializeField]
        private float openedScale = 1.1f;
        [SerializeField]
        private float closedScale = 1f;
        [SerializeField]
        private float duration = 0.1f;

        public bool IsOpen { get; private set; }

        public void Open()
        {
            if (IsOpen)
                return;

            IsOpen = true;
            Target.DOScale(openedScale, duration).SetEase(Ease.Linear);
        }

        public void Close()
        {
            if (!IsOpen)
                return;

            IsOpen = false;
            Target.DOScale(closedScale, duration).SetEase(Ease.Linear);
        }

        /// <summary>
        /// Without a target set in the inspector the element animates itself.
        /// </summary>
        private Transform Target
        {
            get { return target == null ? transform : target; }
        }
    }
}
