namespace RC.Currency
{
    /// <summary>
    /// An amount of one currency, e.g. a price or an award.
    /// </summary>
    public class CurrencyItem
    {
        public int          Money;
        public CurrencyType CurrencyType;

        public CurrencyItem(int money, CurrencyType currencyType)
        {
            Money        = money;
            CurrencyType = currencyType;
        }
    }
}
