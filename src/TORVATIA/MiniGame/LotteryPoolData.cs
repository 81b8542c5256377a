using UnityEngine;

namespace TORVATIA.MiniGame
{
	public static class LotteryPoolData {
		private static LotteryPool currentPool;

		/// <summary>
		/// The pool in play. A pool set here takes back the real prize picked last, as
		/// LotteryPool saved it in PlayerPrefs.
		/// </summary>
		public static LotteryPool CurrentPoolValue {
			get {
				return currentPool;
			}
			set {
				currentPool = value;
				if (currentPool != null) {
					currentPool.poolRealPrizeIndex = PlayerPrefs.GetInt("LotteryPoolRealPrizeIndex", -1);
				}
			}
		}
	}
}
