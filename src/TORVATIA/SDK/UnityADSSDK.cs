/*
 * Init starts UnityADSManager once from a serialized object, and is skipped when none is assigned
 * or either side is already started.
 */
using UnityEngine;

namespace TORVATIA.SDK
{
	public class UnityADSSDK : BaseSDK
	{
		[SerializeField] private UnityADSManager unityADSManager;

		public UnityADSSDK()
		{
		}

		public override void Init()
		{
			if(!WasInit && null != unityADSManager && !UnityADSManager.WasInit)
			{
				UnityADSManager.Init(unityADSManager);
				WasInit = true;
			}
		}

		public static void HasPreloadedInterstitial()
		{
			if(AppLovinManager.WasInit)
			{
			}
		}
	}
}
