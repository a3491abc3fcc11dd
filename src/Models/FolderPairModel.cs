using System;
using Catel.Data;

namespace RalleVan.Models
{
    /// <summary>
    /// Pairs two folders with a sync direction. The pair holds the FolderModel instances it is
    /// given, so later updates to those folders show through here.
    /// </summary>
    [Serializable]
    public class FolderPairModel : ModelBase
    {
        #region Constructors

        public FolderPairModel()
            : base()
        {
            // Set explicitly as well as by the registered default, so every new pair starts with
            // sync enabled.
            SyncEnabled = true;
        }
        
        /// <summary>
        /// Direction is not set and keeps its registered default. Guid, LeftFolderRoot and
        /// RightFolderRoot stay null until assigned.
        /// </summary>
        public FolderPairModel(FolderModel leftFolder, FolderModel rightFolder)
            : base()
        {
            LeftFolder = leftFolder;
            RightFolder = rightFolder;
            SyncEnabled = true;
        }

        #endregion
        
        #region Serialization Constructor

        protected FolderPairModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the LeftFolder.
        /// </summary>
        public FolderModel LeftFolder
        {
            get { return GetValue<FolderModel>(LeftFolderProperty); }
            set { SetValue(LeftFolderProperty, value); }
        }
        /// <summary>
        /// Register LeftFolder as null
        /// </summary>
        public static readonly PropertyData LeftFolderProperty = RegisterProperty("LeftFolder", typeof(FolderModel), null);

        /// <summary>
        /// Gets or sets the RightFolder.
        /// </summary>
        public FolderModel RightFolder
        {
            get { return GetValue<FolderModel>(RightFolderProperty); }
            set { SetValue(RightFolderProperty, value); }
        }
        /// <summary>
        /// Register RightFolder as null
        /// </summary>
        public static readonly PropertyData RightFolderProperty = RegisterProperty("RightFolder", typeof(FolderModel), null);

        /// <summary>
        /// Gets or sets the Direction.
        /// </summary>
        public Directions Direction
        {
            get { return GetValue<Directions>(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }
        /// <summary>
        /// Register Direction as null
        /// </summary>
        public static readonly PropertyData DirectionProperty = RegisterProperty("Direction", typeof(Directions), null);

        /// <summary>
        /// Gets or sets the SyncEnabled.
        /// </summary>
        public bool SyncEnabled
        {
            get { return GetValue<bool>(SyncEnabledProperty); }
            set { SetValue(SyncEnabledProperty, value); }
        }
        /// <summary>
        /// Register SyncEnabled as true
        /// </summary>
        public static readonly PropertyData SyncEnabledProperty = RegisterProperty<bool>("SyncEnabled", typeof(bool), true);

        /// <summary>
        /// Gets or sets the LeftFolderRoot.
        /// </summary>
        public FolderModel LeftFolderRoot
        {
            get { return GetValue<FolderModel>(LeftFolderRootProperty); }
            set { SetValue(LeftFolderRootProperty, value); }
        }
        /// <summary>
        /// Register LeftFolderRoot as null
        /// </summary>
        public static readonly PropertyData LeftFolderRootProperty = RegisterProperty("LeftFolderRoot", typeof(FolderModel), null);

        /// <summary>
        /// Gets or sets the RightFolderRoot.
        /// </summary>
        public FolderModel RightFolderRoot
        {
            get { return GetValue<FolderModel>(RightFolderRootProperty); }
            set { SetValue(RightFolderRootProperty, value); }
        }
        /// <summary>
        /// Register RightFolderRoot as null
        /// </summary>
        public static readonly PropertyData RightFolderRootProperty = RegisterProperty("RightFolderRoot", typeof(FolderModel), null);

        /// <summary>
        /// Gets or sets the FolderPair Guid.
        /// </summary>
        public string Guid
        {
            get { return GetValue<string>(GuidProperty); }
            set { SetValue(GuidProperty, value); }
        }
        /// <summary>
        /// Register Guid as null
        /// </summary>
        public static readonly PropertyData GuidProperty = RegisterProperty("Guid", typeof(string), null);

        /// <summary>
        /// Flags if pair exist
        /// </summary>
        public bool IsFound { 
            // A plain auto-property, not registered with Catel, so setting it raises no
            // property-change notification.
            get; 
            set; 
        }

#endregion

        /// <summary>
        /// Values are explicit, so reordering the members does not change their numbers.
        /// </summary>
        public enum Directions
        {
            Left = 0,
            Right = 1,
            Bidirectional = 2
        }
   }
}
