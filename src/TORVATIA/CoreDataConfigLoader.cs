namespace TORVATIA
{
    /// <summary>
    /// Announces that the remote game config finished loading; the flag tells whether it was
    /// applied. The loader that raises it is not part of this build, so listeners fall back to
    /// their own timing.
    /// </summary>
    public static class CoreDataConfigLoader
    {
        public static System.Action<bool> LoadingCompleted = delegate { };
    }
}
