namespace RalleVan.Models
{
    /// <summary>
    /// The conflict direction codes of the preview, as ConflictPairModel's constructor reads them:
    /// 0 newest, 1 right, 2 left (8 skip). Only a pair that may go either way takes the Newest
    /// choice.
    /// </summary>
    public static class SyncDirections
    {
        public const int Newest = 0;
        public const int Right = 1;
        public const int Left = 2;
    }
}
