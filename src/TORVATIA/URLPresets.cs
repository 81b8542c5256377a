namespace TORVATIA
{
    public static class URLPresets
    {
        /// <summary>
        /// TextPresets.TEXT is replaced by the level's name.
        /// </summary>
        public const string EveryplayLevelRequest = "https://everyplay.com/search?q=" + TextPresets.TEXT;
    }
}
