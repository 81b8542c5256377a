/*
 * Stores one integer balance per CurrencyType in PlayerPrefs and changes it only through Buy and
 * AddMoney, which both pass a signed amount to changeBalance. A CurrencyBalance holds no value of
 * its own, so every one GetCurrency makes reads and writes the same stored entry.
 */
using UnityEngine;

namespace RC.Currency
{
    /// <summary>
    /// The player's balances, one per currency, kept in PlayerPrefs.
    /// </summary>
    public static class CurrencyManager
    {
        /// <summary>
        /// Only written into log lines; the balance changes the same way whatever the reason.
        /// </summary>
        public enum REASON_OF_CHANGE
        {
            buy_checkpoint,
            rewarded_video_level_end,
            challenge_complete_crystals,
            level_crystals,
        }

        /// <summary>
        /// One currency's balance.
        /// </summary>
        public class CurrencyBalance
        {
            public readonly CurrencyType Type;

            public CurrencyBalance(CurrencyType type)
            {
                Type = type;
            }

            public int BalanceItem
            {
                // The key is "Balance_" plus the enum name, e.g. "Balance_COINS"; a currency never
                // stored reads as 0.
                get { return PlayerPrefs.GetInt("Balance_" + Type, 0); }
                set { PlayerPrefs.SetInt("Balance_" + Type, value); }
            }
        }

        public static CurrencyBalance GetCurrency(CurrencyType type)
        {
            return new CurrencyBalance(type);
        }

        public static bool CanBuy(int price, CurrencyType type)
        {
            // The comparison is inclusive: a balance of 50 can pay a price of 50 and is left at 0.
            return GetCurrency(type).BalanceItem >= price;
        }

        /// <summary>
        /// Takes the price from the balance; false, and nothing taken, when the balance is short.
        /// </summary>
        public static bool Buy(int price, CurrencyType type, REASON_OF_CHANGE reason)
        {
            if (!CanBuy(price, type))
            {
                Debug.LogWarning("CurrencyManager.Buy : " + price + " " + type + " for " + reason + " is more than the balance");
                return false;
            }
            // The price is negated so one method both takes and adds: price 30 on a balance of 100
            // stores 70.
            changeBalance(-price, type, reason);
            return true;
        }

        public static void AddMoney(int money, CurrencyType type, REASON_OF_CHANGE reason)
        {
            changeBalance(money, type, reason);
        }

        private static void changeBalance(int change, CurrencyType type, REASON_OF_CHANGE reason)
        {
            CurrencyBalance balance = GetCurrency(type);
            // Reads the stored value, adds, and writes it back: +25 on 40 stores 65, which the log
            // line then reads again.
            balance.BalanceItem += change;
            Debug.Log("CurrencyManager.changeBalance : " + change + " " + type + " for " + reason + ", balance " + balance.BalanceItem);
        }
    }
}
