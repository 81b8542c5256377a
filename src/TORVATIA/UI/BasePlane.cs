using UnityEngine;

namespace TORVATIA.UI
{
    /// <summary>
    /// A plane of the menu that a finger can enter and leave. Each kind of plane says how wide its
    /// border is and what entering and leaving it do.
    /// </summary>
    public abstract class BasePlane : MonoBehaviour
    {
        public abstract float Border { get; }

        public abstract void OnEnter();

        public abstract void OnExit();
    }
}
