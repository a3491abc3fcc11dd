using RalleVan.Models;

namespace RalleVan.ViewModels
{
    using System;

    using Catel.Data;
    using Catel.MVVM;

    using RalleVan.Models;

    /// <summary>
    /// DeviceView viewmodel.
    /// </summary>
    public class DevicesViewModel : ViewModelBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DevicesViewModel"/> class.
        /// </summary>
        public DevicesViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DevicesViewModel"/> class.
        /// </summary>
        public DevicesViewModel(DeviceOldModel device)
        {
            // The setter is private, so this constructor is the only way the model is set; the
            // parameterless constructor leaves DeviceModel null, which gives the mapped properties
            // no model to read or write.
            DeviceModel = device;
        }

        #endregion

        #region Safe Properties

        /// <summary>
        /// Register the DeviceModel property so it is known in the class.
        /// </summary>
        public static readonly PropertyData DeviceModelProperty = RegisterProperty("DeviceModel", typeof(DeviceOldModel));

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [Model]
        public DeviceOldModel DeviceModel
        {
            get { return this.GetValue<DeviceOldModel>(DeviceModelProperty); }
            private set { this.SetValue(DeviceModelProperty, value); }
        }

        #endregion

        #region Regular Properties
        /// <summary>
        /// Register the DeviceName property so it is known in the class.
        /// </summary>
        public static readonly PropertyData DeviceNameProperty = RegisterProperty("DeviceName", typeof(string));

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("DeviceModel")]
        public string DeviceName
        {
            get { return this.GetValue<string>(DeviceNameProperty); }
            set { this.SetValue(DeviceNameProperty, value); }
        }

        /// <summary>
        /// Register the DeviceType property so it is known in the class.
        /// </summary>
        public static readonly PropertyData DeviceTypeProperty = RegisterProperty("DeviceType", typeof(string));

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("DeviceModel")]
        public string DeviceType
        {
            get { return this.GetValue<string>(DeviceTypeProperty); }
            set { this.SetValue(DeviceTypeProperty, value); }
        }

        /// <summary>
        /// Register the DeviceImage property so it is known in the class.
        /// </summary>
        public static readonly PropertyData DeviceImageProperty = RegisterProperty("DeviceImage", typeof(Uri));

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("DeviceModel")]
        public Uri DeviceImage
        {
            get { return this.GetValue<Uri>(DeviceImageProperty); }
            set { this.SetValue(DeviceImageProperty, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the title of the view model.
        /// </summary>
        /// <value>The title.</value>
        public override string Title { get { return "My application"; } }

        #endregion
    }
}
