/// <summary>
/// Keeps tag name strings in one place so callers share one spelling; each value equals its field
/// name, and static readonly stops reassignment.
/// </summary>
public static class TagPresets
{
    public static readonly string Level = "Level";
    public static readonly string Hero = "Hero";
    public static readonly string Snow = "Snow";
    public static readonly string Lava = "Lava";
    public static readonly string BrokenObject = "BrokenObject";
    public static readonly string Cabin = "Cabin";
    public static readonly string Item = "Item";
    public static readonly string SoundActive = "SoundActive";
    public static readonly string SoundFree = "SoundFree";
}
