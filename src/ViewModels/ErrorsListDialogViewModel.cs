using Catel.Data;
using Catel.MVVM;
using Catel.Messaging;
using RalleVan.Models;

namespace RalleVan.ViewModels
{
    /// <summary>
    /// ErrorsListDialog view model.
    /// </summary>
    public class ErrorsListDialogViewModel : ViewModelBase
    {
        #region Constructor & destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorsListDialogViewModel"/> class.
        /// </summary>
        public ErrorsListDialogViewModel(ErrorsListModel elm)
            : base(registerInMediator: true, addConstructorForExpressions: false,
            addParameterlessConstructorForSerialization: false)
        {
            // ErrorsListModel has no [Model] attribute here, so Catel maps no properties from it.
            // The view has to bind through ErrorsListModel itself. Its setter is public, so
            // callers can swap the model after construction.
            ErrorsListModel = elm;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the title of the view model.
        /// </summary>
        /// <value>The title.</value>
        public override string Title
        {
            get { return "ErrorsListDialogViewModel"; }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        public ErrorsListModel ErrorsListModel
        {
            get { return GetValue<ErrorsListModel>(ErrorsListModelProperty); }
            set { SetValue(ErrorsListModelProperty, value); }
        }
        #endregion

        /// <summary>
        /// Register the ErrorsListModel property so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData ErrorsListModelProperty = Catel.Data.ModelBase.RegisterProperty("ErrorsListModel", typeof(ErrorsListModel));
    }
}
