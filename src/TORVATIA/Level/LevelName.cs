namespace TORVATIA.Level {
    /// <summary>
    /// Each value is the level's id, so an id casts to its name.
    /// </summary>
    public enum LevelName {
        Earth = 1,
        Moon = 2,
        Mars = 3,
        Tournament = 100,
        GTournament_1 = 7001,
    }
}
