/*
 * In Start, shifts the object's local position once by CameraConfig.GetDeviceOffset: it adds the
 * offset for Left and subtracts it for Right. Later changes to the offset are not applied.
 */
using UnityEngine;

namespace TORVATIA
{
  public class iPhoneXOffsetter : MonoBehaviour
  {
    [SerializeField] private Side _side;

    private void Start()
    {
      switch (this._side)
      {
        case Side.Left:
          this.transform.localPosition += CameraConfig.GetDeviceOffset;
          break;
        case Side.Right:
          this.transform.localPosition -= CameraConfig.GetDeviceOffset;
          break;
      }
    }

    /// <summary>
    /// Left is the first member and so the default value, which means a serialized _side left unset
    /// shifts the object as Left.
    /// </summary>
    private enum Side
    {
      Left,
      Right,
    }
  }
}
