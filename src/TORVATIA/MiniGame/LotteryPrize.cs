using RC.Currency;

namespace TORVATIA.MiniGame
{
	/// <summary>
	/// A prize of the lottery pool: an amount of a currency.
	/// </summary>
	public class LotteryPrize {
		public CurrencyItem prize;

		public LotteryPrize(CurrencyItem _prize) {
			prize = _prize;
		}
	}
}
