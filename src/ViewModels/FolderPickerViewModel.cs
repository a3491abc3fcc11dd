using Catel.Data;
using Catel.MVVM;
using Catel.Messaging;
using RalleVan.Models;
using RalleVan.Controls;
using RalleVan.Localization;

namespace RalleVan.ViewModels
{
    /// <summary>
    /// FolderPicker view model.
    /// </summary>
    public class FolderPickerViewModel : ViewModelBase
    {
        #region Constructor & destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="FolderPickerViewModel"/> class.
        /// </summary>
        public FolderPickerViewModel()
            : base(registerInMediator: true, addConstructorForExpressions: false,
            addParameterlessConstructorForSerialization: false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderPickerViewModel"/> class.
        /// </summary>
        public FolderPickerViewModel(FolderModel fm)
            : base(registerInMediator: true, addConstructorForExpressions: false,
            addParameterlessConstructorForSerialization: false)
        {
            // Only the initial folder is set here; OtherFolderModel stays at its default.
            InitialFolderModel = fm;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderPickerViewModel"/> class.
        /// </summary>
        public FolderPickerViewModel(FolderModel fm, FolderModel otherFolderModel)
            : base(registerInMediator: true, addConstructorForExpressions: false,
            addParameterlessConstructorForSerialization: false)
        {
            // OtherFolderModel is assigned before InitialFolderModel, so it is already in place
            // when InitialFolderModel changes.
            OtherFolderModel = otherFolderModel;
            InitialFolderModel = fm;
        }

        public FolderPickerViewModel(FolderPickerControl folderPickerControl)
            : base(registerInMediator: true, addConstructorForExpressions: false,
            addParameterlessConstructorForSerialization: false)
        {
            FolderPickerControl = folderPickerControl;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the title of the view model.
        /// </summary>
        /// <value>The title.</value>
        public override string Title
        {
            // The title is translated on every read, so it follows the current language rather
            // than the one active at construction.
            get { return LanguageDictionary.Current.Translate<string>("26", "Text");}
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [Model]
        public FolderPickerModel FolderPickerModel
        {
            get { return GetValue<FolderPickerModel>(FolderPickerModelProperty); }
            private set { SetValue(FolderPickerModelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("FolderPickerModel")]
        public string InitialPath
        {
            // InitialPath maps to FolderPickerModel.InitialPath. Only its value at the moment
            // FolderPickerControl is assigned is pushed to the control.
            get { return GetValue<string>(InitialPathProperty); }
            set { SetValue(InitialPathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("FolderPickerModel")]
        public string SelectedPath
        {
            get { return GetValue<string>(SelectedPathProperty); }
            set { SetValue(SelectedPathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("FolderPickerModel")]
        public FolderModel InitialFolderModel
        {
            get { return GetValue<FolderModel>(InitialFolderModelProperty); }
            set { SetValue(InitialFolderModelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("FolderPickerModel")]
        public FolderModel OtherFolderModel
        {
            get { return GetValue<FolderModel>(OtherFolderModelProperty); }
            set { SetValue(OtherFolderModelProperty, value); }
        }

        /// <summary>
        /// FolderPickerControl has no ViewModelToModel attribute, so it is held by the view model
        /// alone.
        /// </summary>
        public FolderPickerControl FolderPickerControl
        {
            get { return GetValue<FolderPickerControl>(FolderPickerControlProperty); }
            set
            {
                // The value is stored first so that the getter used on the next lines returns the
                // new control.
                SetValue(FolderPickerControlProperty, value);
                // A null InitialPath leaves the control's own InitialPath unchanged. Later changes
                // to InitialPath are not copied to the control; only this assignment pushes it.
                if (InitialPath != null)
                {
                    // When InitialPath is set, the assigned control must not be null.
                    FolderPickerControl.InitialPath = InitialPath;
                }
            }
        }
       #endregion

        /// <summary>
        /// Register the FolderPickerModel property so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData FolderPickerModelProperty = Catel.Data.ModelBase.RegisterProperty("FolderPickerModel", typeof(FolderPickerModel));

        /// <summary>
        /// Register the InitialPath property so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData InitialPathProperty = Catel.Data.ModelBase.RegisterProperty("InitialPath", typeof(string));

        /// <summary>
        /// Register the SelectedPath property so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData SelectedPathProperty = Catel.Data.ModelBase.RegisterProperty("SelectedPath", typeof(string));

        /// <summary>
        /// Register the InitialFolderModel property so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData InitialFolderModelProperty = Catel.Data.ModelBase.RegisterProperty("InitialFolderModel", typeof(FolderModel));

        /// <summary>
        /// Register the OtherFolderModel property so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData OtherFolderModelProperty = Catel.Data.ModelBase.RegisterProperty("OtherFolderModel", typeof(FolderModel));

        /// <summary>
        /// Register the FolderPickerControlProperty so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData FolderPickerControlProperty = Catel.Data.ModelBase.RegisterProperty("FolderPickerControl", typeof(FolderPickerControl));
    }
}
