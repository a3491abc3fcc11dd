using Catel.Data;
using Catel.MVVM;

namespace RalleVan.ViewModels
{
    /// <summary>
    /// SecuritySettingsDialog view model.
    /// </summary>
    public class SecuritySettingsDialogViewModel : ViewModelBase
    {
        #region Constructors
        /// <summary>
        /// A dialog wrapper with no state of its own.
        /// </summary>
        public SecuritySettingsDialogViewModel()
            : base(true)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the title of the view model.
        /// </summary>
        /// <value></value>
        public override string Title
        {
            get { return "View model title"; }
        }
        #endregion
    }
}
