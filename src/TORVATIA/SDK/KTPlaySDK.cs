namespace TORVATIA.SDK
{
    /// <summary>
    /// KTPlay community SDK settings, read once by KTSettings. The values are placeholders to be
    /// replaced with the app's own, as in GPGSIds.
    /// </summary>
    public static class KTPlaySDK
    {
        public static string AppKey = "YOUR_KTPLAY_APP_KEY";
        public static string AppSecret = "YOUR_KTPLAY_APP_SECRET";
    }
}
