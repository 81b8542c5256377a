/*
 * Three level kinds, Standart, SpecialEvent and Tournament, as enum values 0 to 2.
 */
namespace TORVATIA.Level {
    public enum LevelType {
        Standart,
        SpecialEvent,
        Tournament,
    }
}
