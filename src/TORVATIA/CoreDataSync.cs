namespace TORVATIA
{
    public static class CoreDataSync
    {
        /// <summary>
        /// The Game Center player id; empty until the player signs in.
        /// </summary>
        public static string service_GCUserID = string.Empty;
    }
}
