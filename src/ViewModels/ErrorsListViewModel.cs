using System.Collections.ObjectModel;
using Catel.Data;
using Catel.MVVM;
using Catel.Messaging;
using RalleVan.Models;

namespace RalleVan.ViewModels
{
    /// <summary>
    /// ErrorsList view model.
    /// </summary>
    public class ErrorsListViewModel : ViewModelBase
    {
        #region Constructor & destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorsListViewModel"/> class.
        /// </summary>
        public ErrorsListViewModel(ErrorsListModel elm)
            : base(registerInMediator: true, addConstructorForExpressions: false,
            addParameterlessConstructorForSerialization: false)
        {
            // DoOK is created before the model is assigned, so the command is ready when the view
            // binds.
            DoOK = new Command(OnDoOKExecute);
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
            get { return "ErrorsListViewModel"; }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [Model]
        public ErrorsListModel ErrorsListModel
        {
            // The setter is private, so the model is only replaced from inside this class; the
            // constructor is the only place that does so.
            get { return GetValue<ErrorsListModel>(ErrorsListModelProperty); }
            private set { SetValue(ErrorsListModelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("ErrorsListModel")]
        public ObservableCollection<FileInErrorModel> FilesInError
        {
            // FilesInError is read from ErrorsListModel.FilesInError. Assigning a new collection
            // here writes through to the model.
            get { return GetValue<ObservableCollection<FileInErrorModel>>(FilesInErrorProperty); }
            set { SetValue(FilesInErrorProperty, value); }
        }
        #endregion

        /// <summary>
        /// Register the ErrorsListModel property so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData ErrorsListModelProperty = Catel.Data.ModelBase.RegisterProperty("ErrorsListModel", typeof(ErrorsListModel));

        /// <summary>
        /// Register the FilesInError property so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData FilesInErrorProperty = Catel.Data.ModelBase.RegisterProperty("FilesInError", typeof(ObservableCollection<FileInErrorModel>));

        #region Commands
        /// <summary>
        /// DoOK command.
        /// </summary>
        public Command DoOK { get; private set; }

        /// <summary>
        /// Method to invoke when the DoOK command is executed.
        /// </summary>
        private void OnDoOKExecute()
        {
            // Listeners close the dialog by matching on the "ErrorsListDialogComplete" tag. The
            // int payload is always 0 and carries no meaning.
            var messageMediator = GetService<IMessageMediator>();
            messageMediator.SendMessage<int>(0, "ErrorsListDialogComplete");
        }
        #endregion
    }
}
