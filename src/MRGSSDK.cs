/*
 * Holds a manager set in the Inspector. Init does nothing if this SDK or MRGSManager is already
 * set up, or if no manager was assigned; otherwise it starts MRGSManager and marks this SDK as set
 * up.
 */
using MRGS;
using TORVATIA.SDK;
using UnityEngine;

public class MRGSSDK : BaseSDK
{
  [SerializeField] private MRGSManager manager;

  public override void Init()
  {
    if (this.WasInit || this.manager == null || MRGSManager.WasInit)
    {
      return;
    }

    MRGSManager.Init(this.manager);
    this.WasInit = true;
  }
}
