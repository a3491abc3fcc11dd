/*
 * Holds the sync summary model handed to it so the dialog's view can bind to it. Unlike
 * SyncCompleteViewModel it has no [Model] attribute and no mapped properties, and its model setter
 * is public.
 */
using Catel.Data;
using Catel.MVVM;
using RalleVan.Models;

namespace RalleVan.ViewModels
{
    /// <summary>
    /// SyncCompleteDialog view model.
    /// </summary>
    public class SyncCompleteDialogViewModel : ViewModelBase
    {
        #region Constructors
        public SyncCompleteDialogViewModel(SyncCompleteModel scm)
            : base(true)
        {
            SyncCompleteModel = scm;
        }
		#endregion

		#region Properties
		
        /// <summary>
        /// Gets the title of the view model.
        /// </summary>
        /// <value></value>
        public override string Title { get { return "View model title"; } }

        public SyncCompleteModel SyncCompleteModel
        {
            get { return GetValue<SyncCompleteModel>(SyncCompleteModelProperty); }
            set { SetValue(SyncCompleteModelProperty, value); }
        }

        public static readonly PropertyData SyncCompleteModelProperty = RegisterProperty("SyncCompleteModel", typeof(SyncCompleteModel));

        #endregion
    }
}
