/*
 * Builds and keeps current the list of devices shown on the device page. The constructor describes
 * the local machine as desktop or laptop from a WMI battery query, passes that description as an
 * XML payload to EnableDiscovery, runs one scan, then starts a DispatcherTimer that rescans every
 * DiscoveryTick seconds. Each scan is a mark-and-sweep over Devices: all entries are unmarked,
 * each discovered device that is not skipped is matched by name or added with a type and image,
 * and entries left unmarked are removed. The two commands fill SelectedDevice1 and
 * SelectedDevice2, and setting the second enables the Next button.
 */
namespace RalleVan.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Management;
    using System.Text;
    using System.Threading;
    using System.Xml;

    using Catel.Data;
    using PropertyData = Catel.Data.PropertyData;
    using Catel.MVVM;

    using RalleVan.Localization;
    using RalleVan.Models;

    using TraceTool;

    public class DevicePageViewModel : ViewModelBase
    {
        public DevicePageViewModel()
        {
            // Both commands take the clicked MyDeviceModel as their parameter and store it through
            // the property setters, so any side effects of those setters still run.
            this.Device1Selected = new Command<MyDeviceModel>(this.OnDevice1SelectedExecute);
            this.Device2Selected = new Command<MyDeviceModel>(this.OnDevice2SelectedExecute);

            this.SelectedDevice1 = new MyDeviceModel();
            // Going through the SelectedDevice2 setter also sets NextButtonEnabled to true, so the
            // reset to false below must come after this line.
            this.SelectedDevice2 = new MyDeviceModel();

            this.NextButtonEnabled = false;
            // The first slot always describes the local machine, named after its Windows machine
            // name.
            this.SelectedDevice1.DeviceName = System.Environment.MachineName;

            int boolBat = 0;

            // Any row returned by Win32_Battery sets the flag to 1; with no rows, or if the query
            // throws, it stays 0 and the machine counts as a desktop.
            using var vcSearch = new ManagementObjectSearcher(@"select * from Win32_Battery");
            if (vcSearch != null)
            {
                try
                {
                    using (ManagementObjectCollection results = vcSearch.Get())
                        foreach (ManagementObject searchResult in results)
                        {
                            boolBat = 1;
                            // Each returned management object is disposed as soon as it has been
                            // seen, because only its presence matters.
                            searchResult.Dispose();
                        }
                }
                catch (Exception ex)
                {
                    // A failed query is only logged, so construction continues with the desktop
                    // defaults.
                    TTrace.Debug.Send(string.Format("Exception reading battery into: {0}", ex.Message));
                }
            }

            if (boolBat == 1)
            {
                // These use the same translation key and image as case 1 in ProcessDevices, so the
                // local machine looks the same as a remote one that reports DeviceType 1.
                this.SelectedDevice1.DeviceType = LanguageDictionary.Current.Translate<string>("88");
                this.SelectedDevice1.DeviceImage = new Uri("pack://application:,,,/Assets/Laptop.png");
            }
            else
            {
                this.SelectedDevice1.DeviceType = LanguageDictionary.Current.Translate<string>("87");
                this.SelectedDevice1.DeviceImage = new Uri("pack://application:,,,/Assets/Desktop.png");
            }

            this.NextButtonEnabled = false;

            var enc = new UTF8Encoding();

            // The battery flag becomes DeviceType, and OSType and AppType are fixed at 0; with a
            // battery the payload is
            // <UserData><DeviceType>1</DeviceType><OSType>0</OSType><AppType>0</AppType></UserData>.
            // Remote copies of this payload are read back in ProcessDevices.
            byte[] Data = enc.GetBytes(
                        "<UserData><DeviceType>" +
                        boolBat.ToString() +
                        "</DeviceType>" +
                        "<OSType>" +
                        "0" +
                        "</OSType>" +
                        "<AppType>" +
                        "0" +
                        "</AppType>" +
                        "</UserData>");

            // The payload is passed as a reference to its first byte plus its byte count, with no
            // capability flags.
            App.Singleton.Cm.EnableDiscovery(App.Singleton.CmPort, DalviFen.Capabilities.NoCapabilities, ref Data[0], Data.Length);

            // Devices must exist before Refresh, because ProcessDevices iterates and modifies it.
            this.Devices = new ObservableCollection<MyDeviceModel>();

            // Blocks the constructing thread for 500 ms, so the first scan starts half a second
            // after EnableDiscovery returns.
            Thread.Sleep(500);
            this.Refresh();
            this._dispatcherTimer.Tick += this.dispatcherTimer_Tick;
            // DiscoveryTick is read as whole seconds; a value of 5 means a rescan every five
            // seconds.
            this._dispatcherTimer.Interval = new TimeSpan(0, 0, Properties.Settings.Default.DiscoveryTick);
            this._dispatcherTimer.Start();
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="DevicePageViewModel"/> class. 
        /// </summary>
        ~DevicePageViewModel()
        {
            // Stopping the timer here ends the periodic rescans once the instance is finalized.
            this._dispatcherTimer.Stop();
        }

        #region Safe Properties

        /// <summary>
        /// Register the DevicePageModel property so it is known in the class.
        /// </summary>
        public static readonly PropertyData DevicePageModelProperty = RegisterProperty("DevicePageModel", typeof(DevicePageModel));

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [Model]
        public DevicePageModel DevicePageModel
        {
            // Get-only here; Devices, the selections and NextButtonEnabled are mapped onto this
            // model through their ViewModelToModel attributes.
            get { return this.GetValue<DevicePageModel>(DevicePageModelProperty); }
        }

        #endregion

        #region Regular Properties

        /// <summary>
        /// Register the Devices property so it is known in the class.
        /// </summary>
        public static readonly PropertyData DevicesProperty = RegisterProperty("Devices", typeof(ObservableCollection<MyDeviceModel>));

        /// <summary>
        /// List of discovered devices 
        /// </summary>
        [ViewModelToModel("DevicePageModel")]
        public ObservableCollection<MyDeviceModel> Devices
        {
            get { return this.GetValue<ObservableCollection<MyDeviceModel>>(DevicesProperty); }
            set { this.SetValue(DevicesProperty, value); }
        }

        #endregion

        #region Regular Properties

        /// <summary>
        /// Register the SelectedDevice1 property so it is known in the class.
        /// </summary>
        public static readonly PropertyData SelectedDevice1Property = RegisterProperty("SelectedDevice1", typeof(MyDeviceModel));

        /// <summary>
        /// Source device Property
        /// </summary>
        [ViewModelToModel("DevicePageModel")]
        public MyDeviceModel SelectedDevice1
        {
            get { return this.GetValue<MyDeviceModel>(SelectedDevice1Property); }
            set { this.SetValue(SelectedDevice1Property, value); }
        }

        #endregion

        #region Regular Properties

        /// <summary>
        /// Register the SelectedDevice2 property so it is known in the class.
        /// </summary>
        public static readonly PropertyData SelectedDevice2Property = RegisterProperty("SelectedDevice2", typeof(MyDeviceModel));

        /// <summary>
        /// Destination device property
        /// </summary>
        [ViewModelToModel("DevicePageModel")]
        public MyDeviceModel SelectedDevice2
        {
            get { return this.GetValue<MyDeviceModel>(SelectedDevice2Property); }
            set { 
                this.SetValue(SelectedDevice2Property, value);
                // Any assignment enables Next, including null or the same device again;
                // SelectedDevice1 has no such effect.
                this.NextButtonEnabled = true;
            }
        }

        #endregion

        #region Regular Properties
        /// <summary>
        /// Register the NextButtonEnabled property so it is known in the class.
        /// </summary>
        public static readonly PropertyData NextButtonEnabledProperty = RegisterProperty("NextButtonEnabled", typeof(bool));

        /// <summary>
        /// Enable the next button property.
        /// </summary>
        /// <value>
        ///  if set to <c>true</c> [enable next button].
        /// </value>
        [ViewModelToModel("DevicePageModel")]
        public bool NextButtonEnabled
        {
            get { return this.GetValue<bool>(NextButtonEnabledProperty); }
            set {this.SetValue(NextButtonEnabledProperty, value); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets the Device1Selected command.
        /// </summary>
        public Command<MyDeviceModel> Device1Selected { get; private set; }

        /// <summary>
        /// Method to invoke when the Device1Selected command is executed.
        /// </summary>
        private void OnDevice1SelectedExecute(MyDeviceModel dm)
        {
            // Replacing the first selection leaves NextButtonEnabled unchanged.
            this.SelectedDevice1 = dm;
        }

        /// <summary>
        /// Gets the Device2Selected command.
        /// </summary>
        public Command<MyDeviceModel> Device2Selected { get; private set; }

        /// <summary>
        /// Method to invoke when the Device2Selected command is executed.
        /// </summary>
        private void OnDevice2SelectedExecute(MyDeviceModel dm)
        {
            this.SelectedDevice2 = dm;
        }
        #endregion
    
        /// <summary>
        /// Check ULTRASYNC list of discovered devices
        /// </summary>
        private void ProcessDevices()
        {
            // Clear all discovered devices
            foreach (MyDeviceModel dm in this.Devices)
            {
                // Mark phase: an entry stays in the list only if this scan marks it again, either
                // by a name match or by being newly added.
                dm.IsStillThere = false;
            }

            // go thru device list to look for new devices

            string avatar;

            // The count is read once per scan, and each index below it is fetched on its own
            // inside the try, so a single failing index does not stop the loop.
            uint deviceCount = App.Singleton.Cm.GetNumberOfDiscoveredDevices();

            for (uint i = 0; i < deviceCount; i++)
            {
                // Both stay 0 unless the capability flag or the user data says otherwise, so a
                // non-STC device that has no UDP user data ends up as case 0 with the desktop
                // image.
                int deviceType = 0;   // unknown
                int deviceOS = 0;     // unknown
                try
                {
                    DalviFen.DiscoveredDevice ud = App.Singleton.Cm.getDiscoveredDevice(i);

                    // The capability bit check takes priority, and user data is not read for STC
                    // users.
                    if ((ud.Capabilities & DalviFen.Capabilities.IsSTCUser) != 0)
                    {
                        try
                        {
                            deviceType = 5;      // STC User
                        }
                        catch (Exception ex)
                        {
                            TTrace.Debug.Send(string.Format("Exception accessing remote STC user data: {0}", ex.Message));
                        }
                    }
                    else
                    {
                        // Only UDP connections are asked for user data; any other connection type
                        // keeps type 0.
                        if (ud.type == DalviFen.ConnectionType.UDPConnectionType)
                        {
                            try
                            {
                                uint userDataLength = ud.userDataLength;
                                // An empty payload is skipped, leaving type and OS at 0.
                                if (userDataLength != 0)
                                {
                                    byte[] pUserData;
                                    pUserData = new byte[userDataLength];

                                    // The buffer is sized from the reported length and filled
                                    // through a reference to its first byte, and the whole buffer
                                    // is then decoded as UTF-8.
                                    ud.GetUserData(ref userDataLength, ref pUserData[0]);

                                    var enc = new UTF8Encoding();

                                    string myUserData = enc.GetString(pUserData);

                                    // An exact match on this one fixed payload selects type 100,
                                    // handled by the last case of the switch below.
                                    if (myUserData == "<UserData>Alex is a pratt!</UserData>")
                                    {
                                        deviceType = 100;
                                    }

                                    // A fresh reader is created for each element because
                                    // ReadToFollowing only moves forward, so each of the three
                                    // elements is found whatever order they appear in.
                                    using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(myUserData)))
                                    {
                                        if (reader.ReadToFollowing("DeviceType"))
                                        {
                                            // Non-integer content throws here; the catch below
                                            // logs it and the device is still listed with whatever
                                            // values were read before the failure.
                                            deviceType = reader.ReadElementContentAsInt();
                                        }
                                    }

                                    using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(myUserData)))
                                    {
                                        if (reader.ReadToFollowing("OSType"))
                                        {
                                            deviceOS = reader.ReadElementContentAsInt();
                                        }
                                    }

                                    using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(myUserData)))
                                    {
                                        if (reader.ReadToFollowing("AppType"))
                                        {
                                            int appType = reader.ReadElementContentAsInt();
                                            // AppType 1 skips the rest of this iteration, so the
                                            // device is never marked and any existing entry with
                                            // the same name is removed in the sweep.
                                            if (appType == 1)
                                            {
                                                // Trial version - don't show it as a discovered device
                                                continue;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Parse or read errors are logged only, and the device falls
                                // through to matching with its current type and OS.
                                TTrace.Debug.Send(string.Format("Exception accessing remote UDP user data: {0}", ex.Message));
                            }
                        }
                    }

                    // check if it's already in the list
                    MyDeviceModel currentDevice = null;

                    foreach (MyDeviceModel dm in this.Devices)
                    {
                        // Matching is by name only, and the first match wins. An existing entry
                        // keeps the type and image it got when it was first added; only its
                        // UltraSyncDevice handle is refreshed each scan.
                        if (ud.name == dm.DeviceName)
                        {
                            currentDevice = dm;
                            dm.IsStillThere = true;
                            dm.UltraSyncDevice = ud;
                            break;
                        }
                    }

                    if (currentDevice == null)
                    {
                        // New entries are marked as present and take the type and OS values
                        // decoded above, and the switch turns the type into a label and image.
                        currentDevice = new MyDeviceModel();

                        currentDevice.DeviceName = ud.name;
                        currentDevice.UltraSyncDevice = ud;
                        
                        TTrace.Debug.Send(string.Format("Adding {0}", currentDevice.DeviceName));

                        currentDevice.IsStillThere = true;
                        currentDevice.DeviceTypeInt = deviceType;
                        currentDevice.DeviceOSInt = deviceOS;

                        switch (deviceType)
                        {
                            // Any type not listed below, for example 7, gets the unknown label and
                            // image.
                            default:
                                currentDevice.DeviceType = LanguageDictionary.Current.Translate<string>("92");
                                currentDevice.DeviceImage = new Uri("pack://application:,,,/Assets/Unknown.png");
                                break;
                            case 0:   // Desktop
                                currentDevice.DeviceType = LanguageDictionary.Current.Translate<string>("87");
                                currentDevice.DeviceImage = new Uri("pack://application:,,,/Assets/Desktop.png");
                                break;
                            case 1:   // Laptop
                                currentDevice.DeviceType = LanguageDictionary.Current.Translate<string>("88");
                                currentDevice.DeviceImage = new Uri("pack://application:,,,/Assets/Laptop.png");
                                break;
                            case 2:   // Tablet
                                currentDevice.DeviceType = LanguageDictionary.Current.Translate<string>("89");
                                currentDevice.DeviceImage = new Uri("pack://application:,,,/Assets/Tablet.png");
                                break;
                            case 3:   // Phone
                                currentDevice.DeviceType = LanguageDictionary.Current.Translate<string>("90");
                                currentDevice.DeviceImage = new Uri("pack://application:,,,/Assets/Phone.png");
                                break;
                            case 4:
                                currentDevice.DeviceType = LanguageDictionary.Current.Translate<string>("91");
                                currentDevice.DeviceImage = new Uri("pack://application:,,,/Assets/Cloud.png");
                                break;
                            case 5:   // STC User
                                currentDevice.DeviceType = LanguageDictionary.Current.Translate<string>("98");

                                try
                                {
                                    // A non-null avatar path is used directly as the image URI, so
                                    // it must form a valid URI; otherwise the generic STC image is
                                    // used.
                                    avatar = currentDevice.UltraSyncDevice.GetAvatarFile();
                                    currentDevice.DeviceImage = avatar != null ? new Uri(avatar) : new Uri("pack://application:,,,/Assets/StcGeneric.png");
                                }
                                catch (Exception ex)
                                {
                                    // If getting the avatar or building its URI throws, the image
                                    // is left as it was on the new model and the device is still
                                    // added.
                                    TTrace.Warning.Send(string.Format("Error getting Avatar: {0}", ex.Message));
                                }
                                break;
                            case 6:
                                currentDevice.DeviceType = LanguageDictionary.Current.Translate<string>("195");
                                currentDevice.DeviceImage = new Uri("pack://application:,,,/Assets/Camera.png");
                                break;
                            case 100: // Odd device
                                // This case uses a fixed literal label instead of a translation
                                // key.
                                currentDevice.DeviceType = "Casey";
                                currentDevice.DeviceImage = new Uri("pack://application:,,,/Assets/OddDevice.png");
                                break;
                        }

                        // Add new device to list

                        this.Devices.Add(currentDevice);
                    }
                }
                catch (Exception e)
                {
                    // i is always below deviceCount inside the loop, so this branch is never taken
                    // and every failure is logged as a warning.
                    if (i == deviceCount)
                    {
                        TTrace.Debug.Send(string.Format("Expected exception getting discovered device #{0}: {1}", i, e.Message));
                    }
                    else
                    {
                        // A failed index is skipped, so that device is not marked this scan and is
                        // removed below if it was already listed.
                        TTrace.Warning.Send(string.Format("Unexpected exception getting discovered device #{0}: {1}", i, e.Message));
                    }
                }
            }

            // Remove any device that has left

            for (int j = this.Devices.Count; j > 0; j--)
            {
                // Sweep phase, walking from the end. With three entries where only the middle one
                // is unmarked: j=3 keeps index 2, j=2 removes index 1, j is reset to 3 and the
                // loop decrement brings it back to 2, which checks the new index 1, and then j=1
                // checks index 0.
                if (!this.Devices[j - 1].IsStillThere)
                {
                    this.Devices.RemoveAt(j - 1);
                    // After a removal the scan restarts from the new end, so shifted indexes are
                    // never skipped.
                    j = this.Devices.Count + 1;
                }
            }
        }

        /// <summary>
        /// Refresh the discovered device list
        /// </summary>
        public void Refresh()
        {
            // Called once by the constructor and then on every timer tick.
            this.ProcessDevices();
        }

        /// <summary>
        /// Tick event method of _dispatcherTimer
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // DispatcherTimer raises Tick on the dispatcher of the thread that created it, so each
            // rescan and every change to Devices happens on that thread.
            this.Refresh();
        }

        /// <summary>
        /// DispatcherTimer
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer _dispatcherTimer =
            new System.Windows.Threading.DispatcherTimer();
    }
}
