/*
 * Holds a device's name, type and image location as a Catel model, so each value lives in the base
 * class's property store rather than in backing fields and is read and written through the
 * registered PropertyData entries below.
 */
namespace RalleVan.Models
{
    #region

    using System;
    using Catel.Data;

    #endregion

    public class DeviceOldModel : ModelBase
    {
        #region Constructors

        public DeviceOldModel()
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor first, then assigns each argument through its
        /// property setter, so the initial values go into the same store that later edits use.
        /// </summary>
        public DeviceOldModel(string deviceName, string deviceType, Uri deviceImage)
            : this()
        {
            this.DeviceName = deviceName;
            this.DeviceType = deviceType;
            this.DeviceImage = deviceImage;
        }

        #endregion

        #region Properties

        public string DeviceName
        {
            get { return GetValue<string>(DeviceNameProperty); }
            set { SetValue(DeviceNameProperty, value); }
        }

        public string DeviceType
        {
            get { return GetValue<string>(DeviceTypeProperty); }
            set { SetValue(DeviceTypeProperty, value); }
        }

        public Uri DeviceImage
        {
            get { return GetValue<Uri>(DeviceImageProperty); }
            set { SetValue(DeviceImageProperty, value); }
        }

        /// <summary>
        /// The name string passed to RegisterProperty should match the property's name, as the base
        /// class identifies each property by it.
        /// </summary>
        public static readonly PropertyData DeviceNameProperty = RegisterProperty("DeviceName", typeof (string));

        public static readonly PropertyData DeviceTypeProperty = RegisterProperty("DeviceType", typeof (string));

        public static readonly PropertyData DeviceImageProperty = RegisterProperty("DeviceImage", typeof (Uri));

        #endregion
    }
}
