/// <summary>
/// Holds static settings: the app key and secret, read from TORVATIA.SDK.KTPlaySDK when the class
/// initializes, and a screen orientation that defaults to Auto.
/// </summary>
public class KTSettings
{
    public enum KTScreenOrientation
    {
        Auto = 0,

        Portrait = 1,

        Landscape = 2
    }

    public static string AppKey = TORVATIA.SDK.KTPlaySDK.AppKey;

    public static string AppSecret = TORVATIA.SDK.KTPlaySDK.AppSecret;

    public static KTScreenOrientation ScreenOrientation = KTScreenOrientation.Auto;
}
