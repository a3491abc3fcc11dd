/*
 * Wraps a sync folder pair model so it can be bound through Catel's MVVM layer. The model is held
 * in a registered property marked as the view model's model. Catel maps every other property to
 * the same-named property on that model, so reads and writes go through to it. A model can be
 * passed in directly, or one can be built from a folder pair model by copying its two folders and
 * its direction.
 */
using System;





using Catel.Data;

using Catel.MVVM;




using RalleVan.Models;



namespace RalleVan.ViewModels

{
    public class SyncFolderPairViewModel : ViewModelBase

    {


        /// <summary>
        /// Only the constructors set this, because the setter is private. The parameterless
        /// constructor leaves it null, so the mapped properties then have no model behind them.
        /// </summary>
        public static readonly PropertyData SyncFolderPairModelProperty = RegisterProperty("SyncFolderPairModel", typeof(SyncFolderPairModel), null);

        [Model]
        public SyncFolderPairModel SyncFolderPairModel
        {
            get { return GetValue<SyncFolderPairModel>(SyncFolderPairModelProperty); }
            private set { SetValue(SyncFolderPairModelProperty, value); }
        }



        public static readonly PropertyData LeftFolderProperty = RegisterProperty("LeftFolder", typeof(FolderModel), null);

        [ViewModelToModel("SyncFolderPairModel")]
        public FolderModel LeftFolder
        {
            get { return GetValue<FolderModel>(LeftFolderProperty); }
            set { SetValue(LeftFolderProperty, value); }
        }





        public static readonly PropertyData RightFolderProperty = RegisterProperty("RightFolder", typeof(FolderModel), null);

        [ViewModelToModel("SyncFolderPairModel")]
        public FolderModel RightFolder
        {
            get { return GetValue<FolderModel>(RightFolderProperty); }
            set { SetValue(RightFolderProperty, value); }
        }




        public static readonly PropertyData DirectionProperty = RegisterProperty("Direction", typeof(FolderPairModel.Directions), null);

        [ViewModelToModel("SyncFolderPairModel")]
        public FolderPairModel.Directions Direction
        {
            get { return GetValue<FolderPairModel.Directions>(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }


        public static readonly PropertyData GuidProperty = RegisterProperty("Guid", typeof(string), null);

        [ViewModelToModel("SyncFolderPairModel")]
        public string Guid
        {
            get { return GetValue<string>(GuidProperty); }
            set
            {
                SetValue(GuidProperty, value);
                

            }
        }

        public static readonly PropertyData FoundProperty = RegisterProperty("Found", typeof(bool), null);

        [ViewModelToModel("SyncFolderPairModel")]
        public bool Found
        {
            get { return GetValue<bool>(FoundProperty); }
            set
            {

                SetValue(FoundProperty, value);

            }
        }






        public SyncFolderPairViewModel()
	    {

	    }



        public SyncFolderPairViewModel(SyncFolderPairModel folderPairModel)

        {



            SyncFolderPairModel = folderPairModel;

        }



        public SyncFolderPairViewModel(FolderPairModel folderPairModel)

        {

            // Guid and Found are not copied from the source pair, so they keep whatever values a
            // new sync folder pair model starts with.
            SyncFolderPairModel = new SyncFolderPairModel();



            // Each side is passed through the FolderModel constructor rather than assigned, so the
            // new model holds FolderModel instances built from the source folders.
            SyncFolderPairModel.LeftFolder = new FolderModel(folderPairModel.LeftFolder);

            SyncFolderPairModel.RightFolder = new FolderModel(folderPairModel.RightFolder);

            SyncFolderPairModel.Direction = folderPairModel.Direction;



        }



        /// <summary>
        /// Fixed text that does not depend on the wrapped model.
        /// </summary>
        public override string Title { get { return "SyncFolderViewModel"; } }

        







    }

}
