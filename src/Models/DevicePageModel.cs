/*
 * Holds the state of a page where two devices are picked from a list: the available devices, the
 * first and second selection, and whether the Next button is enabled. Each value sits in the Catel
 * property store under its registered key.
 */
using System;
using System.Collections.ObjectModel;
using Catel.Data;

namespace RalleVan.Models
{
    [Serializable]
    public class DevicePageModel : ModelBase
    {
        public static readonly PropertyData DevicesProperty = RegisterProperty("Devices", typeof(ObservableCollection<MyDeviceModel>));
        public static readonly PropertyData SelectedDevice1Property = RegisterProperty("SelectedDevice1", typeof(MyDeviceModel));
        public static readonly PropertyData SelectedDevice2Property = RegisterProperty("SelectedDevice2", typeof(MyDeviceModel));
        /// <summary>
        /// NextButtonEnabled starts false. Nothing in this class changes it when SelectedDevice1 or
        /// SelectedDevice2 change, so whoever sets the selections must also update it.
        /// </summary>
        public static readonly PropertyData NextButtonEnabledProperty = RegisterProperty("NextButtonEnabled", typeof(bool), false);

        /// <summary>
        /// The constructor creates no Devices collection, so one must be assigned before devices
        /// can be added.
        /// </summary>
        public DevicePageModel()
        {

        }

        protected DevicePageModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        public ObservableCollection<MyDeviceModel> Devices
        {
            get { return GetValue<ObservableCollection<MyDeviceModel>>(DevicesProperty); }
            set { SetValue(DevicesProperty, value); }
        }
        public MyDeviceModel SelectedDevice1
        {
            get { return GetValue<MyDeviceModel>(SelectedDevice1Property); }
            set { SetValue(SelectedDevice1Property, value); }
        }
        public MyDeviceModel SelectedDevice2
        {
            get { return GetValue<MyDeviceModel>(SelectedDevice2Property); }
            set { SetValue(SelectedDevice2Property, value); }
        }
        public bool NextButtonEnabled
        {
            get { return GetValue<bool>(NextButtonEnabledProperty); }
            set { SetValue(NextButtonEnabledProperty, value); }
        }


    }
}
