/*
 * Exposes a ConflictModel supplied by the caller to a dialog, with no logic of its own.
 */
using Catel.Data;
using Catel.MVVM;

using RalleVan.Models;

namespace RalleVan.ViewModels
{
    public class ConflictDialogViewModel : ViewModelBase
    {
        #region Constructors
        public ConflictDialogViewModel(ConflictModel cpm) : base(true, false, false) {
            // The model is stored as given, with no null check, and Title returns a fixed string
            // regardless of it.
            ConflictModel = cpm;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets the title of the view model.
        /// </summary>
        /// <value>The title.</value>
        public override string Title { get { return "ConflictDialogViewModel"; } }

        public ConflictModel ConflictModel
        {
            get { return GetValue<ConflictModel>(ConflictModelProperty); }
            set { SetValue(ConflictModelProperty, value); }
        }

        public static readonly PropertyData ConflictModelProperty = RegisterProperty("ConflictModel", typeof(ConflictModel));
        #endregion
    }
}
