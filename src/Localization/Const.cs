namespace RalleVan.Localization
{
    /// <summary>
    /// Uids that every language dictionary holds.
    /// </summary>
    public static class Const
    {
        /// <summary>"files", as in "12 files, 3 subfolders".</summary>
        public const string filesString = "15";
        /// <summary>"subfolders", as in "12 files, 3 subfolders".</summary>
        public const string subFolders = "16";
    }
}
