using Catel.Data;
using Catel.MVVM;
using Catel.Messaging;
using RalleVan.Models;

namespace RalleVan.ViewModels
{
    /// <summary>
    /// HelpDialog view model.
    /// </summary>
    public class HelpDialogViewModel : ViewModelBase
    {
        #region Constructor & destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="HelpDialogViewModel"/> class.
        /// </summary>
        public HelpDialogViewModel()
            : base(registerInMediator: true, addConstructorForExpressions: false,
            addParameterlessConstructorForSerialization: false)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the title of the view model.
        /// </summary>
        /// <value>The title.</value>
        public override string Title
        {
            // This title is a fixed string and is not looked up in the language dictionary, unlike
            // the folder picker's title.
            get { return "View model title"; }
        }
        #endregion
    }
}
