/*
 * Names the two currencies; each name forms a PlayerPrefs balance key.
 */
namespace RC.Currency
{
    public enum CurrencyType
    {
        COINS,
        CRYSTALS,
    }
}
