/*
 * Pairs a left and a right FolderModel with a sync direction, a Guid string and a Found flag, all
 * as Catel properties. The five-argument constructor sets every property in one call, while the
 * parameterless one leaves them at their registered defaults for later assignment.
 */
using Catel.Data;
using System;
using System.Runtime.Serialization;

namespace RalleVan.Models
{
    [Serializable]
    public class SyncFolderPairModel : ModelBase
    {
        public SyncFolderPairModel()
        {

        }

        /// <summary>
        /// Assigns through the property setters, so each value goes through SetValue and raises the
        /// usual change notification.
        /// </summary>
        public SyncFolderPairModel(FolderModel leftFolder, FolderModel rightFolder, FolderPairModel.Directions direction, string guid, bool bFound)
        {
            LeftFolder = leftFolder;
            RightFolder = rightFolder;
            Direction = direction;
            Guid = guid;
            Found = bFound;
        }

        protected SyncFolderPairModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #region Property

        public static readonly PropertyData LeftFolderProperty = RegisterProperty("LeftFolder", typeof(FolderModel));

        public FolderModel LeftFolder
        {
            get { return GetValue<FolderModel>(LeftFolderProperty); }
            set { SetValue(LeftFolderProperty, value); }
        }

        public static readonly PropertyData RightFolderProperty = RegisterProperty("RightFolder", typeof(FolderModel));

        public FolderModel RightFolder
        {
            get { return GetValue<FolderModel>(RightFolderProperty); }
            set { SetValue(RightFolderProperty, value); }
        }

        /// <summary>
        /// Direction reuses the Directions enum nested in FolderPairModel, so its values match
        /// those used for folder pairs.
        /// </summary>
        public static readonly PropertyData DirectionProperty = RegisterProperty("Direction", typeof(FolderPairModel.Directions));

        public FolderPairModel.Directions Direction
        {
            get { return GetValue<FolderPairModel.Directions>(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        /// <summary>
        /// Guid is kept as a string, not a System.Guid, and no format is checked here.
        /// </summary>
        public static readonly PropertyData GuidProperty = RegisterProperty("Guid", typeof(string));

        public string Guid
        {
            get { return GetValue<string>(GuidProperty); }
            set { SetValue(GuidProperty, value); }
        }

        public static readonly PropertyData FoundProperty = RegisterProperty("Found", typeof(bool));

        public bool Found
        {
            get { return GetValue<bool>(FoundProperty); }
            set { SetValue(FoundProperty, value); }
        }

        #endregion
    }
}
