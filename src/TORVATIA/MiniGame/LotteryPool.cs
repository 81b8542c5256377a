/*
 * Picks a random prize from one numbered pool, treating an index as unused while its entry in
 * PoolPrizeStatusList is false, so only indexes within that list can be chosen. The chosen index
 * is stored on the shared current pool and in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORVATIA.MiniGame
{
	public class LotteryPool {
		public int poolPrizesCount = 5;
		public int poolNumber = -1;
		public List<LotteryPrize>	poolPrizeList = new List<LotteryPrize>();
		public List<bool>			PoolPrizeStatusList = new List<bool>();
		public int poolRealPrizeIndex = -1;

		public LotteryPool(int _poolNumber, List<LotteryPrize> _poolPrizeList, int _poolPrizesCount = 5) {
			poolNumber = _poolNumber;
			poolPrizesCount = _poolPrizesCount;
			poolPrizeList = _poolPrizeList;
		}

		/// <summary>
		/// Collects the unused indexes and returns one uniformly. For example, statuses [true,
		/// false, false] yield 1 or 2. With none left, it resets poolRealPrizeIndex and returns -1.
		/// </summary>
		public int GetRandomUnusedRealPrizeId() {
			List<int> realPrizeIndexes = new List<int>();

			for (int i = 0; i < PoolPrizeStatusList.Count; i++) {
				if (!PoolPrizeStatusList[i]) {
					realPrizeIndexes.Add(i);
				}
			}

			if (realPrizeIndexes.Count > 0) {
				int id = UnityEngine.Random.Range(0, realPrizeIndexes.Count);
				return realPrizeIndexes[id];
			}

			poolRealPrizeIndex = -1;
			return poolRealPrizeIndex;
		}

		public LotteryPrize GetRandomUnusedRealPrize() {
			int realPrizeId = GetRandomUnusedRealPrizeId();
			if (realPrizeId != -1) {
				// Writes to LotteryPoolData.CurrentPoolValue, not necessarily this instance, then
				// persists the index.
				LotteryPoolData.CurrentPoolValue.poolRealPrizeIndex = realPrizeId;
				PlayerPrefs.SetInt("LotteryPoolRealPrizeIndex", LotteryPoolData.CurrentPoolValue.poolRealPrizeIndex);
				return poolPrizeList[realPrizeId];
			}
			return null;
		}

		public static void LoadConfigParam(int number, int value, float probability) {
		}
	}
}
