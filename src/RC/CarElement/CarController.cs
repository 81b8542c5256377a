using UnityEngine;

namespace RC.CarElement
{
    /// <summary>
    /// The rover's controls. The jet button's state is shared: it is disabled once the turbo was
    /// used and back to normal when a restart gives the turbo back.
    /// </summary>
    public class CarController : MonoBehaviour
    {
        public enum BtnJetState
        {
            Normal,
            Pressed,
            Disabled,
        }

        public static BtnJetState btnJetState = BtnJetState.Normal;
    }
}
