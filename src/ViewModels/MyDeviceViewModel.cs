namespace RalleVan.ViewModels
{
    using System;
    using Catel.Data;
    using Catel.IoC;
    using Catel.MVVM;
    using Catel.Services;
    using Models;
    using DalviFen;
    using System.Windows;

    /// <summary>
    /// View model for one device in the device page list. Its [ViewModelToModel] properties share
    /// their names with properties on MyDeviceModel, and a renamed property there stops being
    /// mapped.
    /// </summary>
    public class MyDeviceViewModel : ViewModelBase
    {
        #region Constructors
        /// <summary>
        /// The base call's three flags are passed positionally, so check their order against the
        /// ViewModelBase constructor before changing any of them.
        /// </summary>
        public MyDeviceViewModel(MyDeviceModel myDevice) : base(true, false, false)
        {
            DeviceSelected = new Command(OnDeviceSelectedExecute);
            // MyDevice must be set for the mapped properties to read through to the model, and
            // Title returns null until DeviceName has a value.
            MyDevice = myDevice;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gets the title of the view model.
        /// </summary>
        /// <value>The title.</value>
        public override string Title { get { return DeviceName; ; } }

        /// <summary>
        /// Register the MyDevice property so it is known in the class.
        /// </summary>
        public static readonly PropertyData MyDeviceProperty = RegisterProperty("MyDevice", typeof(MyDeviceModel));

        /// <summary>
        /// Gets or sets the MyDevice model.
        /// </summary>
        [Model]
        public MyDeviceModel MyDevice
        {
            get { return GetValue<MyDeviceModel>(MyDeviceProperty); }
            // The private setter keeps the model fixed to the one given to the constructor.
            private set { SetValue(MyDeviceProperty, value); }
        }

        /// <summary>
        /// Register the DeviceName property so it is known in the class.
        /// </summary>
        public static readonly PropertyData DeviceNameProperty = RegisterProperty("DeviceName", typeof(string));

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("MyDevice")]
        public string DeviceName
        {
            get { return GetValue<string>(DeviceNameProperty); }
            set { SetValue(DeviceNameProperty, value); }
        }

        /// <summary>
        /// Register the DeviceType property so it is known in the class.
        /// </summary>
        public static readonly PropertyData DeviceTypeProperty = RegisterProperty("DeviceType", typeof(string));

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("MyDevice")]
        public string DeviceType
        {
            get { return GetValue<string>(DeviceTypeProperty); }
            set { SetValue(DeviceTypeProperty, value); }
        }

        /// <summary>
        /// Register the DeviceTypeInt property so it is known in the class.
        /// </summary>
        public static readonly PropertyData DeviceTypeIntProperty = RegisterProperty("DeviceTypeInt", typeof(int));

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("MyDevice")]
        public int DeviceTypeInt
        {
            get { return GetValue<int>(DeviceTypeIntProperty); }
            set { SetValue(DeviceTypeIntProperty, value); }
        }


        /// <summary>
        /// Register the DeviceOSInt property so it is known in the class.
        /// </summary>
        public static readonly PropertyData DeviceOSIntProperty = RegisterProperty("DeviceOSInt", typeof(int));

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("MyDevice")]
        public int DeviceOSInt
        {
            get { return GetValue<int>(DeviceOSIntProperty); }
            set { SetValue(DeviceOSIntProperty, value); }
        }


        /// <summary>
        /// Register the DeviceImage property so it is known in the class.
        /// </summary>
        public static readonly PropertyData DeviceImageProperty = RegisterProperty("DeviceImage", typeof(Uri));

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("MyDevice")]
        public Uri DeviceImage
        {
            get { return GetValue<Uri>(DeviceImageProperty); }
            set { SetValue(DeviceImageProperty, value); }
        }

        /// <summary>
        /// Register the UltraSyncDevice property so it is known in the class.
        /// </summary>
        public static readonly PropertyData UltraSyncDeviceProperty = RegisterProperty("UltraSyncDevice", typeof(DiscoveredDevice));

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("MyDevice")]
        public DiscoveredDevice UltraSyncDevice
        {
            // This holds the discovery library's object for the device, taken from the model
            // through the mapping.
            get { return GetValue<DiscoveredDevice>(UltraSyncDeviceProperty); }
            set { SetValue(UltraSyncDeviceProperty, value); }
        }

        /// <summary>
        /// Register the ConnectionID property so it is known in the class.
        /// </summary>
        public static readonly PropertyData ConnectionIDProperty = RegisterProperty("ConnectionID", typeof(int));

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("MyDevice")]
        public int ConnectionID
        {
            // Copied from the model's ConnectionID, so setting it here also sets it on the model.
            get { return GetValue<int>(ConnectionIDProperty); }
            set { SetValue(ConnectionIDProperty, value); }
        }


        /// <summary>
        /// Register the IsStillThere property so it is known in the class.
        /// </summary>
        public static readonly PropertyData IsStillThereProperty = RegisterProperty("IsStillThere", typeof(bool));

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("MyDevice")]
        public bool IsStillThere
        {
            // Bound to the model's IsStillThere, so a change on either side shows in the view.
            get { return GetValue<bool>(IsStillThereProperty); }
            set { SetValue(IsStillThereProperty, value); }
        }
        #endregion
        #region Commands
        /// <summary>
        /// Gets the DeviceSelected command.
        /// </summary>
        public Command DeviceSelected { get; private set; }
        /// <summary>
        /// Hands the device to the parent page rather than acting on it here. This only does
        /// anything when the parent is a DevicePageViewModel.
        /// </summary>
        private void OnDeviceSelectedExecute()
        {
            // ParentViewModel can be null or a different type when the view is hosted elsewhere,
            // so the cast uses "as".
            DevicePageViewModel devicePage = ParentViewModel as DevicePageViewModel;
           
            // With no matching parent, a click does nothing and raises no error.
            if (devicePage != null)
            {
                // Passes the model, not this view model, so the parent's command must expect a
                // MyDeviceModel argument.
                devicePage.Device2Selected.Execute(MyDevice);

            }
        }
        #endregion
    }
}
