using Catel.Data;
using Catel.MVVM;
using Catel.Messaging;
using RalleVan.Models;

namespace RalleVan.ViewModels
{
    /// <summary>
    /// FileInError view model.
    /// </summary>
    public class FileInErrorViewModel : ViewModelBase
    {
        #region Constructor & destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="FileInErrorViewModel"/> class.
        /// </summary>
        public FileInErrorViewModel(FileInErrorModel fiem)
            : base(registerInMediator: true, addConstructorForExpressions: false,
            addParameterlessConstructorForSerialization: false)
        {
            // Assigning the [Model] property lets Catel fill FileName, FilePath and Error from
            // this FileInErrorModel.
            FileInErrorModel = fiem;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the title of the view model.
        /// </summary>
        /// <value>The title.</value>
        public override string Title
        {
            get { return "FileInErrorViewModel"; }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [Model]
        public FileInErrorModel FileInErrorModel
        {
            // The setter is private, so the model is only replaced from inside this class; the
            // constructor is the only place that does so.
            get { return GetValue<FileInErrorModel>(FileInErrorModelProperty); }
            private set { SetValue(FileInErrorModelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("FileInErrorModel")]
        public string FileName
        {
            // FileName mirrors FileInErrorModel.FileName. Edits made through the view write back
            // into the model.
            get { return GetValue<string>(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("FileInErrorModel")]
        public string FilePath
        {
            // FilePath mirrors FileInErrorModel.FilePath. Edits made through the view write back
            // into the model.
            get { return GetValue<string>(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("FileInErrorModel")]
        public string Error
        {
            // Error holds the text shown for this one file. It mirrors FileInErrorModel.Error, so
            // changes made here reach the model.
            get { return GetValue<string>(ErrorProperty); }
            set { SetValue(ErrorProperty, value); }
        }
        #endregion

        /// <summary>
        /// Register the FileInErrorModel property so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData FileInErrorModelProperty = Catel.Data.ModelBase.RegisterProperty("FileInErrorModel", typeof(FileInErrorModel));

        /// <summary>
        /// Register the FileName property so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData FileNameProperty = Catel.Data.ModelBase.RegisterProperty("FileName", typeof(string));

        /// <summary>
        /// Register the FilePath property so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData FilePathProperty = Catel.Data.ModelBase.RegisterProperty("FilePath", typeof(string));

        /// <summary>
        /// Register the Error property so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData ErrorProperty = Catel.Data.ModelBase.RegisterProperty("Error", typeof(string));
    }
}
