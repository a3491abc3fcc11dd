using Catel.Data;
using Catel.MVVM;
using System.Windows;
using System.Windows.Markup;
using RalleVan.Localization;

namespace RalleVan.ViewModels
{
    /// <summary>
    /// SelectLanguageDialog view model.
    /// </summary>
    public class SelectLanguageDialogViewModel : ViewModelBase
    {
        #region Constructors
        /// <summary>
        /// A dialog wrapper with no state of its own.
        /// </summary>
        public SelectLanguageDialogViewModel()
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
            get { return "SelectLanguageDialogViewModel"; }
        }
        #endregion
    }
}
