/// <summary>
/// Holds the same twenty leaderboard and achievement id constants as GPGSIds, with identical names
/// and values. As const fields, their values are copied into each caller when it compiles, so a
/// change reaches other assemblies only after they are rebuilt. Neither class reads the other. An
/// id changed in one place therefore stays old in the other, and the code that uses each class sees
/// different values.
/// </summary>
public static class RoverCraftClass
{
    /// <summary>
    /// Each value must match the id the game service expects for that entry, or lookups by this
    /// name find nothing.
    /// </summary>
    public const string leaderboard_tutorial = "YOUR_LEADERBOARD_TUTORIAL_ID";
    public const string leaderboard_mars = "YOUR_LEADERBOARD_MARS_ID";
    public const string leaderboard_steamcraft = "YOUR_LEADERBOARD_STEAMCRAFT_ID";
    public const string leaderboard_earth = "YOUR_LEADERBOARD_EARTH_ID";
    public const string achievement_view_from_above = "YOUR_ACHIEVEMENT_VIEW_FROM_ABOVE_ID";
    public const string achievement_short_month = "YOUR_ACHIEVEMENT_SHORT_MONTH_ID";
    public const string achievement_visit_to_neighbors = "YOUR_ACHIEVEMENT_VISIT_TO_NEIGHBORS_ID";
    public const string leaderboard_venus = "YOUR_LEADERBOARD_VENUS_ID";
    public const string leaderboard_polaris = "YOUR_LEADERBOARD_POLARIS_ID";
    public const string leaderboard_comet = "YOUR_LEADERBOARD_COMET_ID";
    public const string leaderboard_pandora = "YOUR_LEADERBOARD_PANDORA_ID";
    public const string leaderboard_cyber931 = "YOUR_LEADERBOARD_CYBER931_ID";
    public const string leaderboard_neptune = "YOUR_LEADERBOARD_NEPTUNE_ID";
    public const string leaderboard_uranus = "YOUR_LEADERBOARD_URANUS_ID";
    public const string achievement_coin_rain = "YOUR_ACHIEVEMENT_COIN_RAIN_ID";
    public const string leaderboard_enceladus = "YOUR_LEADERBOARD_ENCELADUS_ID";
    public const string leaderboard_mercury = "YOUR_LEADERBOARD_MERCURY_ID";
    public const string leaderboard_pso318 = "YOUR_LEADERBOARD_PSO318_ID";
    public const string achievement_hercules = "YOUR_ACHIEVEMENT_HERCULES_ID";
    public const string leaderboard_charon = "YOUR_LEADERBOARD_CHARON_ID";
}
