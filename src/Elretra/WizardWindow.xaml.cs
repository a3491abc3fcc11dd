/*
 * Runs a three-page sync wizard (choose a device, choose folder pairs, run the sync) and receives
 * the sync library's connection callbacks. The constructor registers mediator messages and shows
 * the device page. The first activation then does four things: it checks for updates in the
 * background, loops on registration until it passes, makes sure a user list exists, and starts
 * listening for incoming connections. Next calls ConnectAsync. CMConnectProgress then creates the
 * library connection with this window as its callbacks, and UltrasyncConnected lists the remote
 * roots and shows the folder-pairs page. ProgressCallback and the "CheckForErrors" message feed
 * the shared error list. Positive connection ids are outgoing; negative ones are incoming and
 * tracked in a dictionary under a lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using DalviFen;
using System.Windows.Threading;
using System.Text;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ComponentModel;
using TraceTool;
using MahApps.Metro.Native;
using MahApps.Metro.Controls;
using System.Windows.Controls.Primitives;

using RalleVan.Common;
using RalleVan.Models;
using RalleVan.ViewModels;
using Catel.IoC;
using Catel.Messaging;
using Catel.MVVM.Services;
using System.Xml;
using System.IO;

namespace RalleVan.Elretra
{
    /// <summary>
    /// Interaction logic for WizardWindow.xaml
    /// </summary>
    public partial class WizardWindow :
        MetroWindow, 
        UltrasyncConnectionCallbacks
    {
        /// <summary>
        /// Domain returned with credentials entered in the authentication dialog; the dialog asks
        /// only for a user name and password.
        /// </summary>
        const string _domain = "";
        /// <summary>
        /// View models of the three pages. vm1 is read once in the constructor, while vm2 and vm3
        /// are read again from Page2 and Page3 before most uses.
        /// </summary>
        private DevicePageViewModel vm1;
        private FolderPairsViewModel vm2;
        private SyncViewModel vm3;
        /// <summary>
        /// Built once in the constructor and attached to the connection manager's ProgressReport
        /// event in OnActivated.
        /// </summary>
        private DElretraConnectionEvents_ProgressReportEventHandler cmProgressReportHandler;
        /// <summary>
        /// Collects the files that failed in the current sync. PrepareSyncPage clears it.
        /// ProgressCallback adds to it on the UI thread and ProcessErrorFile fills it when it is
        /// still empty, and CheckForErrorsDoWork shows it.
        /// </summary>
        private ErrorsListModel _ErrorListModel = null;

        /// <summary>
        /// Id of the current outgoing connection, or 0 before the first one.
        /// authenticationPromptCallback and UltrasyncConnected set it. PrepareDevicePage and
        /// OnSendDisconnect use it to disconnect, and PrepareSyncPage passes it to the sync view
        /// model.
        /// </summary>
        private int _outGoingConnectionId = 0;

        /// <summary>
        /// Thread that carries the authentication dialog. authenticationPromptCallback joins it, so
        /// the library's callback thread waits for the answer.
        /// </summary>
        private Thread _authenticateDialogThread = null;
        private Thread _checkForErrorsThread = null;
        /// <summary>
        /// Written on the UI thread inside AuthenticateDialogDoWork and read on the callback thread
        /// only after the Join that waits for that work.
        /// </summary>
        private string _userName = null;
        private string _password = null;

        /// <summary>
        /// Stops a second prompt from opening another dialog while one is already shown.
        /// </summary>
        private bool _authenticateDialogDisplaying = false;
        /// <summary>
        /// Lets the command-line credentials answer one prompt only; later prompts go to the
        /// dialog.
        /// </summary>
        private bool _commandLineLoginUsed = false;
        /// <summary>
        /// Set when the authentication dialog is cancelled; authenticationPromptCallback reads it,
        /// resets it and aborts the connection.
        /// </summary>
        private bool _abortConnection = false;
        /// <summary>
        /// The engine's folder. Progress events for paths under it are treated as the engine's own
        /// files and are not reported as transfers or errors.
        /// </summary>
        private string _ultraSyncPath = null;
		/// <summary>
		/// Set by GoCancel and cleared by GoBack. While it is set, every ProgressCallback answers
		/// CancelAllTransfers.
		/// </summary>
		private bool _bCancelTransfer = false;
        /// <summary>
        /// Both are written by CheckForUpdates on the worker thread and read in RunWorkerCompleted
        /// on the UI thread once the work has finished.
        /// </summary>
        private bool bUpDateAvailable = false;
        private string updateUrl;
        /// <summary>
        /// Per-connection data for an incoming connection: the library connection plus the preview
        /// and errors file paths reported for it later.
        /// </summary>
        private class IncomingConnection
        {
            public ultrasyncConnection Connection;
            public string PreviewPath;
            public string ErrorsPath;     
        }

        /// <summary>
        /// Keyed by the negative id of each incoming connection. UltrasyncConnected adds entries,
        /// PreviewReady and ErrorsReady fill in paths, and a Disconnected progress removes them.
        /// Every access holds incomingConnectionLock.
        /// </summary>
        Dictionary<int, IncomingConnection> incomingConnections = 
            new Dictionary<int, IncomingConnection>();
        Object incomingConnectionLock = new Object();
        /// <summary>
        /// Read under incomingConnectionLock. When true, UltrasyncConnected refuses incoming
        /// connections by setting ret to false.
        /// </summary>
        bool bIgnoreIncomingConnection = false;

        /// <summary>
        /// Makes the first-activation work in OnActivated run once, however often the window is
        /// activated.
        /// </summary>
        bool init = false;

        public WizardWindow()
        {
            // The XAML elements (pages, buttons, notify icon) must exist before the handlers below
            // reach into them.
            InitializeComponent();

            // The handler receives (id, progress) pairs from the connection manager; see
            // CMConnectProgress.
            cmProgressReportHandler = new DElretraConnectionEvents_ProgressReportEventHandler(CMConnectProgress);
            _ErrorListModel = new ErrorsListModel();
            // The engine's own folder, which holds its config, previews and thumbnails.
            string configFile = App.Singleton.Ultrasynclib.GetConfigFilePath();
            // Keeps everything before the last forward slash, so "C:/Data/Engine/config.xml" gives
            // "C:/Data/Engine".
            _ultraSyncPath = configFile.Substring(0, configFile.LastIndexOf("/"));

            // Each registration ties a message tag to a handler. "TransferComplete" resets the
            // buttons. "CheckForErrors" shows the error list. "FolderExist" toggles Next.
            // "LanguageChanged" re-translates the header. "CloseFlyout" closes the settings flyout
            // and is sent by this window's own PreviewMouseDown. "StartSync" starts the sync.
            var mediator = Catel.IoC.ServiceLocator.Default.ResolveType<IMessageMediator>();
            mediator.Register<SyncViewModel>(this, OnComplete, "TransferComplete");
            mediator.Register<int>(this, OnCheckForErrors, "CheckForErrors");
            mediator.Register<bool>(this, OnFoldersExist, "FolderExist");
            mediator.Register<string>(this, OnLanguageChanged, "LanguageChanged");
            mediator.Register<int>(this, OnCloseFlyout, "CloseFlyout");
            mediator.Register<int>(this, OnStartSync, "StartSync");

            // Next is shown on the device page only while a device is chosen.
            vm1 = Page1.ViewModel as DevicePageViewModel;
            // The Page1 visibility test stops a late change on the device view model from showing
            // Next on the folder-pairs or sync page.
            vm1.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "NextButtonEnabled" && Page1.Visibility == Visibility.Visible)
                    NextButton(vm1.NextButtonEnabled);
            };

            // On this first call _outGoingConnectionId is still 0, so nothing is disconnected; the
            // call only sets the header and buttons.
            PrepareDevicePage();

            // --Systray starts the window hidden; clicking the taskbar icon shows it again.
            MyNotifyIcon.TrayLeftMouseUp += (sender, e) => { Show(); Activate(); };
            if (App.Singleton.SysTrayOnly)
                Loaded += (sender, e) => Hide();
        }

        /// <summary>
        /// With --device and --connect, chooses the device of that name once discovery has found
        /// it and connects to it, as Next does.
        /// </summary>
        private void OnDevicesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            foreach (MyDeviceModel dm in vm1.Devices)
            {
                if (dm.DeviceName == App.Singleton.Device && Page1.Visibility == Visibility.Visible)
                {
                    // Unsubscribing before the selection makes the connect happen once, even if
                    // discovery keeps changing the list. The handler is also called directly with
                    // a null e, for a device that was already found.
                    vm1.Devices.CollectionChanged -= OnDevicesChanged;
                    vm1.Device2Selected.Execute(dm);
                    PrepareFolderPairsPage();
                    return;
                }
            }
        }

        /// <summary>
        /// Sent once with --Run, when the preview is ready: the sync starts as Start does.
        /// </summary>
        private void OnStartSync(int nothing)
        {
            GoStart(this, null);
        }

        /// <summary>
        /// The block guarded by init runs on the first activation only. The STC auto-advance block
        /// below it is tested on every activation.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            if (init == false)
            {
                init = true;

                // DoWork runs on a pool thread, waits a second and then checks for updates.
                // RunWorkerCompleted comes back on the UI thread, because the worker was started
                // there, so the yes/no dialog can be shown from it.
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += new DoWorkEventHandler(
                    delegate(object senderBG, DoWorkEventArgs eBG)
                    {
                        Thread.Sleep(1000);
                        CheckForUpdates();
                    }
                );
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                    delegate(object senderBG, RunWorkerCompletedEventArgs eBG)
                    {
                        if (bUpDateAvailable == true)
                        {
                            MetroYesNoModel _model = new MetroYesNoModel();
                            _model.MessageBoxTitle = Localization.LanguageDictionary.Current.Translate<string>("200", "Text");
                            _model.MessageBoxMessage = Localization.LanguageDictionary.Current.Translate<string>("201", "Text");

                            var vm = new MetroYesNoDialogViewModel(_model);
                            var serviceLocator = Catel.IoC.ServiceLocator.Default;
                            var visualizerService = serviceLocator.ResolveType<IUIVisualizerService>();
                            visualizerService.ShowDialog(vm, null);
                            if (_model.Answer == false)
                                return;

                            // Opens the update address with the shell, which normally means the
                            // default browser. CheckForUpdates has already appended the running
                            // version to the address.
                            System.Diagnostics.Process.Start(new ProcessStartInfo(updateUrl) { UseShellExecute = true });
                        }
                    }
                );
                bw.RunWorkerAsync();

                // Registration gate. A registered copy stores its serial number and goes on. Any
                // other state loops on the registration dialog until the registrar reports
                // Registered or a trial with days left; cancelling the dialog shuts the
                // application down.
                PrilaTix.ElretraRegistrar lr = null;
                try
                {
                    lr = new PrilaTix.ElretraRegistrar();
                    if (lr == null)
                    {
                        //Problem getting Elretra Ultrasync, display modal messagebox
                        var serviceLocator1 = Catel.IoC.ServiceLocator.Default;

                        TTrace.Error.Send("Problem Getting Ultrasync");
                        var _model = new MetroMessageBoxModel();
                        _model.MessageBoxTitle = Localization.LanguageDictionary.Current.Translate<string>("138", "Text");  //  "Problem Getting Ultrasync! "TEXT"
                        _model.MessageBoxMessage1 = Localization.LanguageDictionary.Current.Translate<string>("139", "Text");  // " Problem Getting Ultrasync! "TEXT"
                        var vm = new MetroMessageBoxDialogViewModel(_model);
                        var visualizerService = serviceLocator1.ResolveType<IUIVisualizerService>();
                        visualizerService.ShowDialog(vm, null);
                    }
                    // The state is read once here, for the log line and for the dialog message,
                    // and read again for the decision.
                    var regstate = lr.GetRegistrationState();
                    TTrace.Debug.Send(String.Format("Registration state: {0}", regstate));
                    if (lr.GetRegistrationState() == PrilaTix.RegistrationStatus.Registered)
                    {
                        App.Singleton.SerialNumber = lr.GetReturnedSerialNumber();
                        TTrace.Debug.Send("Already Registered, serial Number: " + lr.GetReturnedSerialNumber());
                    }
                    else
                    {
                        var serviceLocator1 = Catel.IoC.ServiceLocator.Default;
                        var _model = new RegistrationModel();
                        // The dialog is prefilled from saved settings, and the button text key
                        // depends on whether an email has been saved yet.
                        _model.FirstName = Properties.Settings.Default.FirstName;
                        _model.LastName = Properties.Settings.Default.LastName;
                        _model.Email = Properties.Settings.Default.Email;
                        _model.DaysLeft = lr.TrialDaysLeft;
                        if (String.IsNullOrEmpty(_model.Email))  // need to add user email name and email and OK
                            _model.ButtonString = Localization.LanguageDictionary.Current.Translate<string>("128", "Content");  // "OK"
                        else
                            _model.ButtonString = Localization.LanguageDictionary.Current.Translate<string>("143", "Content");  // "OK"

                        var vm = new RegistrationDialogViewModel(_model);
                        var visualizerService = serviceLocator1.ResolveType<IUIVisualizerService>();

                        bool Registered = false;
                        // _model.Cancelled is set to true before every showing, so a dialog closed
                        // without confirming counts as a cancel and ends the application.
                        while (Registered == false)
                        {
                            _model.Cancelled = true;
                            _model.EnterMsg = String.Format(RalleVan.Localization.LanguageDictionary.Current.Translate<string>("137", "Text"), regstate); //  "Please register your app: {0}", regstate);
                            visualizerService.ShowDialog(vm, null);
                            if (_model.Cancelled == true)
                            {
                                Application.Current.Shutdown();
                                return;
                            }

                            // The names and email are saved before sending, so the next start
                            // prefills them even if this attempt fails.
                            Properties.Settings.Default.FirstName = _model.FirstName;
                            Properties.Settings.Default.LastName = _model.LastName;
                            Properties.Settings.Default.Email = _model.Email;
                            Properties.Settings.Default.Save();
                            // Only first name, last name, email and serial number carry data;
                            // every other registrar field is sent empty.
                            lr.firstName = _model.FirstName;
                            lr.lastName = _model.LastName;
                            lr.middleInitial = "";
                            lr.address1 =  "";
                            lr.address2 =  "";
                            lr.city =  "";
                            lr.state =  "";
                            lr.country =  "";
                            lr.zipcode =  "";
                            lr.emailAddress =  _model.Email;
                            lr.phoneNumber =  "";

                    
                            lr.serialNumber = _model.SerialNumber;
                            // An empty serial number asks for a trial. A serial number asks for
                            // full registration and relabels the button for any later pass of the
                            // loop.
                            if (String.IsNullOrEmpty(_model.SerialNumber))
                            {
                                lr.registerForTrial = true;
                            }
                            else
                            {
                                _model.ButtonString = Localization.LanguageDictionary.Current.Translate<string>("142", "Content");  // "Register"
                                lr.registerForTrial = false;
                            }

                            lr.SendRegistration();
                            TTrace.Debug.Send("Registration Result: " + lr.GetRegistrationState());
                            var rs = lr.GetRegistrationState();
                            // Accepts Registered, or Trial with TrialDaysLeft above 0. For
                            // example, Trial with 0 days left fails the test, so the dialog shows
                            // again.
                            if (rs == PrilaTix.RegistrationStatus.Registered ||
                                (lr.TrialDaysLeft > 0 && rs == PrilaTix.RegistrationStatus.Trial))
                            {
                                if (rs == PrilaTix.RegistrationStatus.Registered)
                                    App.Singleton.SerialNumber = lr.GetReturnedSerialNumber();
                                Registered = true;
                            }
                            else
                            {
                                TTrace.Debug.Send("Registration Status: " + rs);
                            }
                        }
                    }
                    lr = null;
                }
                catch (Exception ex)
                {
                    //If Registrar not working just quiet
                    TTrace.Debug.Send("Unexpected exception testing ElretraRegistrar: " + ex.Message);
                    // Any exception from the registrar is logged and leads to shutting the
                    // application down.
                    System.Windows.Application.Current.Shutdown();
                }

                

                // With no users yet, the security settings dialog runs before listening starts, so
                // incoming connections have a user list to be checked against (see
                // IsThisUserAllowed).
                userlist ul = App.Singleton.Ultrasynclib.GetUserList();
                if (ul == null || ul.numberOfUsers == 0)
                {
                    var serviceLocator4 = Catel.IoC.ServiceLocator.Default;
                    var securityVm = new SecuritySettingsDialogViewModel();
                    var visualizerService1 = serviceLocator4.ResolveType<IUIVisualizerService>();
                    visualizerService1.ShowDialog(securityVm, null);
                }
                // Register for listening now that we have user list
                if (App.Singleton.Cm != null)
                {
                    // ProgressReport is attached before Listen, so no progress report from the
                    // connection manager is missed. TCP listens on CmPort and SSL on CmPort + 1
                    // unless NoSSL is set; for example, 5000 gives TCP 5000 and SSL 5001. STC
                    // listens with an empty address.
                    ComAwareEventInfo connectionManagerProgressReport = new ComAwareEventInfo(
                    typeof(DElretraConnectionEvents_Event), "ProgressReport");
                    connectionManagerProgressReport.AddEventHandler(App.Singleton.Cm, cmProgressReportHandler);
                    App.Singleton.Cm.Listen(ConnectionType.TCPConnectionType,
                        Convert.ToString(App.Singleton.CmPort));
                    if (!App.Singleton.NoSSL)
                    {
                        App.Singleton.Cm.Listen(ConnectionType.SSLConnectionType,
                            Convert.ToString(App.Singleton.CmPort + 1));
                    }

                    //try STC if available
                    if (App.Singleton.STCAvailable)
                    {
                        App.Singleton.Cm.Listen(ConnectionType.IntelSTCConnectionType, "");
                    }
                }

                // The handler is subscribed first and then called once at once. A device that is
                // already listed connects immediately; otherwise the connection waits until
                // discovery reports the device.
                if (App.Singleton.Connect && App.Singleton.Device != "")
                {
                    vm1.Devices.CollectionChanged += OnDevicesChanged;
                    OnDevicesChanged(this, null);
                }

            }

			// With an STC session id, the second device is built from Username and the session id,
			// and the wizard moves straight on to connecting. The Page1 test stops this again once
			// OnConnected has switched to the folder-pairs page.
			if ( App.Singleton.STCsessionguid != "" )
			{
				TTrace.Debug.Send("In On Activated");

				DevicePageViewModel vm = Page1.ViewModel as DevicePageViewModel;
				if ( vm != null && Page1.Visibility == Visibility.Visible && App.Singleton.ConnectProgress == ConnectProgress.Ready )
				{
					TTrace.Debug.Send("Auto Launching to Page 2");

					// auto advance to next page
					vm.SelectedDevice2.DeviceName = App.Singleton.Username;
					vm.SelectedDevice2.DeviceType = Localization.LanguageDictionary.Current.Translate<string>("98", "Text");  // "Desktop PC"
					vm.SelectedDevice2.DeviceImage = new Uri("pack://application:,,,/Assets/StcGeneric.png"); 
					vm.SelectedDevice2.UltraSyncDevice = App.Singleton.Cm.CreateDiscoveredDevice(ConnectionType.IntelSTCConnectionType, App.Singleton.Username, App.Singleton.STCsessionguid);

					vm.NextButtonEnabled = true;
					PrepareFolderPairsPage();
				}
			}
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread. An exception escaping here ends DoWork, and
        /// RunWorkerCompleted only looks at bUpDateAvailable, so no prompt appears.
        /// </summary>
        private void CheckForUpdates()
        {
            string url = RalleVan.Localization.LanguageDictionary.Current.Translate<string>("181", "Text");

            updateUrl = RalleVan.Localization.LanguageDictionary.Current.Translate<string>("182", "Text");
            // The running version is appended after "&vs=" only when a newer version is found.
            updateUrl = updateUrl + "&vs=";

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            ASCIIEncoding encoding = new ASCIIEncoding();
            // The POST body is a single space, sent form-encoded; it has a length of one byte.
            byte[] postBytes = encoding.GetBytes(" ");
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            req.ContentLength = postBytes.Length;

            using (System.IO.Stream requestStream = req.GetRequestStream())
            {
                requestStream.Write(postBytes, 0, postBytes.Length);
            }
            try
            {
                using HttpWebResponse resp = (HttpWebResponse)req.GetResponse();

                Stream stream = resp.GetResponseStream();

                if (stream != null)
                {
                    StreamReader reader;

                    try
                    {
                        reader = new StreamReader(stream);

                        string inputLine;
                        while ((inputLine = reader.ReadLine()) != null)
                        {
                            // Scans each response line for "Version=", ignoring case, and stops at
                            // the first newer version.
                            int i = inputLine.IndexOf("Version=", StringComparison.OrdinalIgnoreCase);
                            if (i != -1)
                            {
                                string ver = inputLine.Substring(i + 8);

                                try
                                {
                                    Version version = new Version(ver);
                                    Version exVersion = Assembly.GetExecutingAssembly().GetName().Version;
                                    if (version > exVersion)
                                    {
                                        updateUrl = updateUrl + exVersion.ToString();
                                        bUpDateAvailable = true;
                                        break;
                                    }
                                }
                                catch (Exception exx)
                                {
                                    // A value that Version cannot parse is logged, and the scan
                                    // goes on with the next line.
                                    TTrace.Error.Send(String.Format("Exception reading version: {0}", exx.Message));
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        TTrace.Error.Send(String.Format("Exception getting stream reader: {0}", ex.Message));
                    }
                }
            }
            catch (WebException ex)
            {
                // HTTP error statuses arrive as a WebException that carries the response; the
                // status code and body are logged.
                using (WebResponse response = ex.Response)
                {
                    HttpWebResponse httpResponse = (HttpWebResponse)response;
                    using (Stream data = response.GetResponseStream())
                    {
                        if (data != null)
                        {
                            using (var reader2 = new StreamReader(data))
                            {
                                string text = reader2.ReadToEnd();
                                TTrace.Error.Send(String.Format("Update Check Exception: Code {0} Message: {1}", httpResponse.StatusCode, text));
                                Console.WriteLine(text);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like the six helpers after it, this sets the button, its text and its panel together.
        /// Collapsed rather than Hidden frees the space for the other buttons.
        /// </summary>
        private void BackButton(bool bOn)
        {
            Visibility buttonVisibility;
            if (bOn == true)
                buttonVisibility = Visibility.Visible;
            else
                buttonVisibility = Visibility.Collapsed;
            btnBack.Visibility = buttonVisibility;
            txtBack.Visibility = buttonVisibility;
            spBack.Visibility = buttonVisibility;
        }    
        private void NextButton(bool bOn)
        {
            Visibility buttonVisibility;
            if (bOn == true)
                buttonVisibility = Visibility.Visible;
            else
                buttonVisibility = Visibility.Collapsed;
            btnNext.Visibility = buttonVisibility;
            txtNext.Visibility = buttonVisibility;
            spNext.Visibility = buttonVisibility;
        }
        private void StartButton(bool bOn)
        {
            Visibility buttonVisibility;
            if (bOn == true)
                buttonVisibility = Visibility.Visible;
            else
                buttonVisibility = Visibility.Collapsed;
            btnStart.Visibility = buttonVisibility;
            txtStart.Visibility = buttonVisibility;
            spStart.Visibility = buttonVisibility;
        }
        private void CancelButton(bool bOn)
        {
            Visibility buttonVisibility;
            if (bOn == true)
                buttonVisibility = Visibility.Visible;
            else
                buttonVisibility = Visibility.Collapsed;
            btnCancel.Visibility = buttonVisibility;
            txtCancel.Visibility = buttonVisibility;
            spCancel.Visibility = buttonVisibility;
        }
        private void RefreshButton(bool bOn)
        {
            Visibility buttonVisibility;
            if (bOn == true)
                buttonVisibility = Visibility.Visible;
            else
                buttonVisibility = Visibility.Collapsed;
            btnRefresh.Visibility = buttonVisibility;
            txtRefresh.Visibility = buttonVisibility;
            spRefresh.Visibility = buttonVisibility;
        }
        private void ConflictButton(bool bOn)
        {
            Visibility buttonVisibility;
            if (bOn == true)
                buttonVisibility = Visibility.Visible;
            else
                buttonVisibility = Visibility.Collapsed;
            spConflictClear.Visibility = buttonVisibility;
            btnConflictClear.Visibility = buttonVisibility;
            txtConflictClear.Visibility = buttonVisibility;
        }
        private void PropagateDeleteButton(bool bOn)
        {
            Visibility buttonVisibility;
            if (bOn == true)
                buttonVisibility = Visibility.Visible;
            else
                buttonVisibility = Visibility.Collapsed;
            spPropagateDelete.Visibility = buttonVisibility;
            btnPropagateDelete.Visibility = buttonVisibility;
            txtPropagateDelete.Visibility = buttonVisibility;
        }

        /// <summary>
        /// Both pages return to the device page. Clearing the cancel flag first keeps a new sync
        /// from being cancelled by the last one. PrepareDevicePage also drops the outgoing
        /// connection, so going forward again reconnects.
        /// </summary>
        private void GoBack(Object sender, RoutedEventArgs e)
        {
			_bCancelTransfer = false;
            if (Page3.Visibility == Visibility.Visible)
            {
                // were on Page 3
                Page3.Visibility = Visibility.Collapsed;
                vm3 = Page3.ViewModel as SyncViewModel;
                if (vm3 != null)
                {
                    // Resets the sync page so the next visit starts from an empty screen.
                    vm3.ResetScreen();
                }

                PrepareDevicePage();
            }
            else if (Page2.Visibility == Visibility.Visible)
            {
                // were on Page 2
                Page2.Visibility = Visibility.Collapsed;
                PrepareDevicePage();
            }
        }

        /// <summary>
        /// Disconnects the current outgoing connection if the library still has it, and clears the
        /// folder pairs tied to it. Next follows whether a device is chosen.
        /// </summary>
        private void PrepareDevicePage()
        {
            Page1.Visibility = Visibility.Visible;

            if (_outGoingConnectionId != 0)
            {
                ultrasyncConnection cd = App.Singleton.Ultrasynclib.GetConnection(_outGoingConnectionId);
                if( cd != null )
                    cd.Disconnect();
            }

            vm2 = Page2.ViewModel as FolderPairsViewModel;
            if (vm2 != null)
            {
                vm2.ClearPairs();
            }

            pageAction.Text = Localization.LanguageDictionary.Current.Translate<string>("3", "Text");  // "Select a Device to Synchronize with:"
            BackButton(false);
            StartButton(false);
            NextButton(vm1.NextButtonEnabled);
            CancelButton(false);
            RefreshButton(true);
            ConflictButton(false);
            PropagateDeleteButton(false);
        }

        /// <summary>
        /// Starts an asynchronous connect to the chosen second device; this method does not switch
        /// pages. The outcome arrives through CMConnectProgress and, on success, UltrasyncConnected
        /// calls OnConnected to show page 2. The please-wait box shown here is hidden by those
        /// callbacks.
        /// </summary>
        private void PrepareFolderPairsPage()
        {
            vm2 = Page2.ViewModel as FolderPairsViewModel;
            if (vm2 != null)
            {
                // This local shadows the field; it reads the same Page1 view model.
                DevicePageViewModel vm1 = Page1.ViewModel as DevicePageViewModel;
                if (vm1 != null)
                {
                    vm2.Device1 = vm1.SelectedDevice1;
                    vm2.Device2 = vm1.SelectedDevice2;

                    // Check/set connection type
                    ConnectionType cType = vm2.Device2.UltraSyncDevice.type;

                    // Override connection type if device supports STC
                    if ((vm2.Device2.UltraSyncDevice.Capabilities & Capabilities.IsSTCUser) != 0)
                    {
                        cType = ConnectionType.IntelSTCConnectionType;
                    }

                    // Fall back to Pre-NG if UDP (common to STC & aggregated)
                    if (cType == ConnectionType.UDPConnectionType)
                    {
                        cType = ConnectionType.TCPConnectionType;
                        if (!App.Singleton.NoSSL)
                        {
                            // SSL
                            if ((vm2.Device2.UltraSyncDevice.Capabilities & Capabilities.SSLOnly) != 0)
                            {
                                cType = ConnectionType.SSLConnectionType;
                            }
                            // non-aggregated UDP will include a SSL port if one is used.
                            else if (vm2.Device2.UltraSyncDevice.SSLPort != 0)
                            {
                                cType = ConnectionType.SSLConnectionType;
                            }
                        }
                    }


                    TTrace.Debug.Send(string.Format("Attempting connection to {0} {1}", vm2.Device2.DeviceName, cType));
                    // The connection manager issues the id; ids above 0 mark outgoing connections
                    // in every callback below.
                    int iConnectionID = App.Singleton.Cm.GetNextConnectionID();
                    var serviceLocator = Catel.IoC.ServiceLocator.Default;

                    var pws = serviceLocator.ResolveType<IPleaseWaitService>();
                    pws.Show("");
                    pws.UpdateStatus(Localization.LanguageDictionary.Current.Translate<string>("74", "Text")); // "Attempting Connection"
                    App.Singleton.ConnectState = App.Singleton.ConnectionStates.Connecting;
                    try
                    {
                        // AuthenticationTries counts dialog logins for this attempt; it restarts
                        // at 0 for each connect.
                        App.Singleton.AuthenticationTries = 0;
                        App.Singleton.Cm.ConnectAsync(vm2.Device2.UltraSyncDevice, iConnectionID, cType);
                        // Next stays hidden while connecting; CMConnectProgress shows it again on
                        // failure, or on completion while the device page is still up.
                        NextButton(false);
                    }
                    catch (Exception)
                    {
                        // A synchronous failure of ConnectAsync hides the wait box, reports the
                        // problem and gives Next back, so the user can try again.
                        pws.Hide();

                        var _model = new MetroMessageBoxModel();
                        _model.MessageBoxTitle = Localization.LanguageDictionary.Current.Translate<string>("138", "Text");  // "Problem"
                        _model.MessageBoxMessage1 = Localization.LanguageDictionary.Current.Translate<string>("171", "Text");  // "Problem making connection..."
                        var vm = new MetroMessageBoxDialogViewModel(_model);
                        var visualizerService = serviceLocator.ResolveType<IUIVisualizerService>();
                        visualizerService.ShowDialog(vm, null);

                        NextButton(true);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the folder pairs before moving to the sync page. An undefined folder is reported
        /// before a duplicate one, and either stops the move. Otherwise the pairs, the outgoing
        /// connection id and the delete setting go to the sync view model.
        /// </summary>
        private void PrepareSyncPage()
        {
            // Need to pass directories/files on to sync page
            vm2 = Page2.ViewModel as FolderPairsViewModel;
            bool bDup = false;
            bool bUndefined = false;
            if (vm2 != null)
            {
                HashSet<string> hashLeft = new HashSet<string>();
                HashSet<string> hashRight = new HashSet<string>();
                string sLeft, sRight;

                foreach (FolderPairModel fpm in vm2.FolderPairs)
                {
                    // Left paths get a trailing backslash before comparing, so "C:\Music" and
                    // "C:\Music\" count as duplicates. The comparison is ordinal, so paths that
                    // differ only in case do not.
                    sLeft = fpm.LeftFolder.FolderRoot + fpm.LeftFolder.FolderRemainder;
                    // An empty root plus remainder marks the set as undefined and stops this loop.
                    if (sLeft.Length == 0)
                    {
                        bUndefined = true;
                        break;
                    }
                    else
                    {
                        if (!sLeft.EndsWith("\\"))
                            sLeft = sLeft + "\\";
                        if (!hashLeft.Add(sLeft))
                            bDup = true;
                    }
                }

                // Right paths are checked the same way with a forward slash; for example,
                // "/home/a" and "/home/a/" both become "/home/a/", which is a duplicate.
                foreach (FolderPairModel fpm in vm2.FolderPairs)
                {
                    sRight = fpm.RightFolder.FolderRoot + fpm.RightFolder.FolderRemainder;
                    if (sRight.Length == 0)
                    {
                        bUndefined = true;
                        break;
                    }
                    else
                    {
                        if (!sRight.EndsWith("/"))
                            sRight = sRight + "/";
                        if (!hashRight.Add(sRight))
                            bDup = true;
                    }
                }

                if (bUndefined)
                {
                    var _model = new MetroMessageBoxModel();
                    _model.MessageBoxTitle = Localization.LanguageDictionary.Current.Translate<string>("138", "Text");  // "Problem"
                    _model.MessageBoxMessage1 = Localization.LanguageDictionary.Current.Translate<string>("217", "Text");  // "Undefined Folder"
                    var vm = new MetroMessageBoxDialogViewModel(_model);
                    var serviceLocator = Catel.IoC.ServiceLocator.Default;
                    TTrace.Error.Send("Undefined Folder");
                    var visualizerService = serviceLocator.ResolveType<IUIVisualizerService>();
                    visualizerService.ShowDialog(vm, null);
                    return;
                }
                else if (bDup)
                {
                    var _model = new MetroMessageBoxModel();
                    _model.MessageBoxTitle = Localization.LanguageDictionary.Current.Translate<string>("205", "Text");  // "Duplicate Folder"
                    _model.MessageBoxMessage1 = Localization.LanguageDictionary.Current.Translate<string>("206", "Text");  // "Duplicate Folder"
                    var vm = new MetroMessageBoxDialogViewModel(_model);
                    var serviceLocator = Catel.IoC.ServiceLocator.Default;
                    TTrace.Error.Send("Duplicate Folder");
                    var visualizerService = serviceLocator.ResolveType<IUIVisualizerService>();
                    visualizerService.ShowDialog(vm, null);
                    return;
                }
            }

            // The page switch and button layout happen before the view model update, so a failed
            // update has to switch back.
            Page2.Visibility = Visibility.Collapsed;
            Page3.Visibility = Visibility.Visible;
            pageAction.Text = String.Format(Localization.LanguageDictionary.Current.Translate<string>("5", "Text"), vm2.Device2.DeviceName, vm2.Device2.DeviceType);  // "Synchronizing to: {0} ({1})"
            BackButton(true);
            StartButton(true);
            NextButton(false);
            CancelButton(false);
            RefreshButton(false);
            ConflictButton(false);
            PropagateDeleteButton(false);

            vm3 = Page3.ViewModel as SyncViewModel;
            if (vm3 != null)
            {
                // clear previous counts
                vm3.Errors = 0;
                vm3.Conflicts = 0;
                _ErrorListModel.FilesInError.Clear();

                vm2 = Page2.ViewModel as FolderPairsViewModel;
                if (vm2 != null)
                {
                    vm3.Device1 = vm2.Device1;
                    vm3.Device2 = vm2.Device2;
                    // A false return puts the wizard back on the folder-pairs page with a message,
                    // shows Next and hides Start.
                    if (vm3.UpdateFromFolderPairs(vm2.FolderPairs, _outGoingConnectionId, vm2.PropagateDeletes) == false)
                    {
                        //Problem getting Elretra Ultrasync, display modal messagebox
                        var serviceLocator1 = Catel.IoC.ServiceLocator.Default;
                        var pws = serviceLocator1.ResolveType<IPleaseWaitService>();
                        pws.Hide();
                        Page2.Visibility = Visibility.Visible;
                        Page3.Visibility = Visibility.Collapsed;
                        TTrace.Error.Send("Problem Getting Ultrasync");
                        var _model = new MetroMessageBoxModel();
                        _model.MessageBoxTitle = Localization.LanguageDictionary.Current.Translate<string>("138", "Text");  // "Problem"
                        _model.MessageBoxMessage1 = Localization.LanguageDictionary.Current.Translate<string>("146", "Text");  // "Problem Getting Ultrasync"
                        var vm = new MetroMessageBoxDialogViewModel(_model);
                        var visualizerService = serviceLocator1.ResolveType<IUIVisualizerService>();
                        visualizerService.ShowDialog(vm, null);
                        NextButton(true);
                        StartButton(false);
                    }
                }
            }
        }


        /// <summary>
        /// Moves on according to the visible page. UltrasyncConnected also calls this with a null
        /// sender for --Run.
        /// </summary>
        private void GoNext(Object sender, RoutedEventArgs e)
        {
            if (Page1.Visibility == Visibility.Visible)
            {
                // on Page 1 -> Advance to Page 2 
                PrepareFolderPairsPage();
            }
            else if (Page2.Visibility == Visibility.Visible)
            {
                // on page 2 -> Advance to Page 3
                PrepareSyncPage();
            }
        }

        /// <summary>
        /// Only Cancel stays available while the sync runs.
        /// </summary>
        private void GoStart(Object sender, RoutedEventArgs e)
        {
            // Start the sync
            StartButton(false);
            BackButton(false);
            CancelButton(true);

            vm3 = Page3.ViewModel as SyncViewModel;
            if (vm3 != null)
            {
                // OnStart runs on the thread pool, so the UI thread stays free to process the
                // progress messages that ProgressCallback sends.
                ThreadPool.QueueUserWorkItem((o) => { vm3.OnStart(); });
            }
        }

        /// <summary>
        /// Asks for confirmation. On yes, the sync view model is cancelled and _bCancelTransfer
        /// makes the next ProgressCallback answer CancelAllTransfers.
        /// </summary>
        private void GoCancel(Object sender, RoutedEventArgs e)
        {
            var _model = new MetroYesNoModel();

            _model.MessageBoxTitle = Localization.LanguageDictionary.Current.Translate<string>("179", "Text");  // "Cancel?"
            _model.MessageBoxMessage = "";  // leave blank

            var vm = new MetroYesNoDialogViewModel(_model);
            var serviceLocator = Catel.IoC.ServiceLocator.Default;
            var visualizerService = serviceLocator.ResolveType<IUIVisualizerService>();
            visualizerService.ShowDialog(vm, null);
            if (_model.Answer == false)
                return;

            BackButton(true);
            vm3 = Page3.ViewModel as SyncViewModel;
            if (vm3 != null)
            {
                vm3.OnCancel();
            }
			_bCancelTransfer = true;
            CancelButton(false);
        }

        private void GoGetHelp(Object sender, RoutedEventArgs e)
		{
			var serviceLocator = Catel.IoC.ServiceLocator.Default;
			var vm = new HelpDialogViewModel();
			var visualizerService = serviceLocator.ResolveType<IUIVisualizerService>();
			visualizerService.ShowDialog(vm, null);
        }

        /// <summary>
        /// ConnectState is set to Disconnected before disconnecting. The Disconnected progress that
        /// follows therefore matches neither Connecting nor Authenticating in CMConnectProgress,
        /// and no error box appears.
        /// </summary>
        private void OnSendDisconnect(bool bNothing)
        {
            ultrasyncConnection connection = App.Singleton.Ultrasynclib.GetConnection(_outGoingConnectionId);
            if (connection != null)
            {
                App.Singleton.ConnectState = App.Singleton.ConnectionStates.Disconnected;
                connection.Disconnect();
            }
        }

        /// <summary>
        /// Queues ExitFrame at Background priority and pushes a nested frame. The frame processes
        /// queued work of higher priority, such as input and rendering, until ExitFrame ends it.
        /// </summary>
        private void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new System.Windows.Threading.DispatcherOperationCallback(ExitFrame), frame);
            System.Windows.Threading.Dispatcher.PushFrame(frame);
        }
        private object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null;
        }

        /// <summary>
        /// Runs on the "TransferComplete" message; only Back remains, and DoEvents lets the new
        /// button layout render at once.
        /// </summary>
        private void OnComplete(SyncViewModel svm)
        {
            CancelButton(false);
            StartButton(false);
            BackButton(true);

            DoEvents();

        }

        private void ShowSettings(object sender, RoutedEventArgs e)
        {
            // Toggles the first flyout, the settings one.
            this.Flyouts[0].IsOpen = !this.Flyouts[0].IsOpen;
            return;
        }
        private void OnLanguagesFlyout(int nothing)
        {
            return;  // don't need to do anything unless error or another flyout opening
        }
        /// <summary>
        /// Closes the first flyout; MetroWindow_PreviewMouseDown sends the "CloseFlyout" message
        /// that reaches it.
        /// </summary>
        private void OnCloseFlyout(int nothing)
        {
            if (this.Flyouts[0].IsOpen == true)
                this.Flyouts[0].IsOpen = false;
            return;  // don't need to do anything unless error or another flyout opening
        }

        /// <summary>
        /// Runs on the "FolderExist" message, so Next on the folder-pairs page follows whether the
        /// folders exist.
        /// </summary>
        private void OnFoldersExist(bool bFoldersExist)
        {
            NextButton(bFoldersExist);
        }

        /// <summary>
        /// UltrasyncConnected calls this on the UI thread once the outgoing connection is up. It
        /// hides the device page, shows the folder-pairs page and lays out its buttons.
        /// </summary>
        private void OnConnected(bool bOutgoing)  // outgoing is always first to generate page 2
        {
            if (bOutgoing == true)
            {
                Page1.Visibility = Visibility.Collapsed;
                Page2.Visibility = Visibility.Visible;
                pageAction.Text = Localization.LanguageDictionary.Current.Translate<string>("4", "Text");
                BackButton(true);
                StartButton(false);
                CancelButton(false);
                RefreshButton(false);
                ConflictButton(true);
                PropagateDeleteButton(true);
            }
        }

        private void GoRefresh(Object sender, RoutedEventArgs e)
        {
            // Refreseh devices
            DevicePageViewModel vm1 = Page1.ViewModel as DevicePageViewModel;
			if (vm1 != null)
            {
				vm1.Refresh();
			}
        }

        /// <summary>
        /// Re-translates the header of whichever page is visible. The sync page's header also takes
        /// the second device's name and type.
        /// </summary>
        private void OnLanguageChanged(string language)
        {
            if (Page1.Visibility == Visibility.Visible)
            {
                pageAction.Text = Localization.LanguageDictionary.Current.Translate<string>("3", "Text");
            }
            else if (Page2.Visibility == Visibility.Visible)
            {
                pageAction.Text = Localization.LanguageDictionary.Current.Translate<string>("4", "Text");
            }
            else if (Page3.Visibility == Visibility.Visible)
            {
                pageAction.Text = String.Format(Localization.LanguageDictionary.Current.Translate<string>("5", "Text"), vm2.Device2.DeviceName, vm2.Device2.DeviceType);
            }
        }



        /// <summary>
        /// The checkbox state is passed to the sync view model's ClearResolutions; DoUnChecked sets
        /// it back to false.
        /// </summary>
        private void DoChecked(object sender, RoutedEventArgs e)
        {
            SyncViewModel svm = Page3.ViewModel as SyncViewModel;
            if (svm != null)
            {
                svm.ClearResolutions = true;
            }
        }
        private void DoUnChecked(object sender, RoutedEventArgs e)
        {
            SyncViewModel svm = Page3.ViewModel as SyncViewModel;
            if (svm != null)
            {
                svm.ClearResolutions = false;
            }
        }

        /// <summary>
        /// i is the command index from ProcessErrorFile. GET nodes (i == 1) report remoteStatus;
        /// all other commands report localStatus.
        /// </summary>
        private void ProcessErrorNode(XmlElement node, int i)
        {
            XmlAttribute directionAttr = node.Attributes["Direction"];
            XmlAttribute remoteStatusAttr = node.Attributes["remoteStatus"];
            XmlAttribute localStatusAttr = node.Attributes["localStatus"];
            int iRemoteStatus = 0;
            int iLocalStatus = 0;

            try
            {
                if (directionAttr != null)
                {
                    int direction = int.Parse(directionAttr.Value, System.Globalization.NumberStyles.AllowHexSpecifier);
                }

                if (remoteStatusAttr != null)
                {
                    // TryParse leaves 0 when the attribute is missing or not a number, so such a
                    // node is reported with the text for 0.
                    int.TryParse(remoteStatusAttr.Value, out iRemoteStatus);	// status is a string
                }

                if (localStatusAttr != null)
                {
                    int.TryParse(localStatusAttr.Value, out iLocalStatus);
                }
            }
            catch (Exception ex)
            {
                TTrace.Error.Send("Exception processing error node " + ex.Message);
            }

            int iActualError = (i == 1) ? iRemoteStatus : iLocalStatus;
            // The node's first child must be a CDATA section holding the file path; otherwise the
            // node is skipped.
            XmlNode fileNode = node.ChildNodes[0];
            if ((fileNode is XmlCDataSection))
            {
                XmlCDataSection fileXmlCDataSection = (fileNode as XmlCDataSection);
                string file = fileXmlCDataSection.Value;
                // For example, a GET node with remoteStatus "5" and CDATA "/a/b.txt" gives file
                // "b.txt", path "/a/b.txt" and the error text for 5.
                FileInErrorModel fiem = new FileInErrorModel();
                fiem.FileName = System.IO.Path.GetFileName(file);
                fiem.FilePath = file;
                fiem.Error = PathHelper.ErrorToText(iActualError);
                _ErrorListModel.FilesInError.Add(fiem);
            }
        }

        /// <summary>
        /// Reads the errors file of the connection stored on the second device. The whole XML is
        /// logged, and the four command lists under /Errors are walked in the order PUT, GET,
        /// DELETE, COPYMOVE.
        /// </summary>
        private void ProcessErrorFile()
        {
            ultrasyncConnection connection = App.Singleton.Ultrasynclib.GetConnection(vm2.Device2.ConnectionID);
            string filename = connection.errorsFile;
            if (filename != null)
            {
                TTrace.Debug.Send(String.Format("Preview file: {0}", filename));

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(filename);
                using (StringWriter sw = new StringWriter())
                {
                    using (XmlWriter xw = XmlWriter.Create(sw))
                    {
                        xmlDoc.WriteTo(xw);
                        xw.Flush();
                        TTrace.Debug.SendXml("Error", sw.GetStringBuilder().ToString());
                    }
                }

                XmlElement root = xmlDoc.DocumentElement;
                XmlNode errors = xmlDoc.DocumentElement.SelectSingleNode("/Errors");
                XmlNodeList folderNodeList;

                // go through each of the commands in the xml file
                Action processErrorFileDel = null;
                // The index i decides which list is read and, in ProcessErrorNode, which status
                // attribute applies.
                for (int i = 0; i < 4; i++)
                {
                    switch (i)
                    {
                        case 0:
                            folderNodeList = errors.SelectNodes("PUT");
                            break;
                        case 1:
                            folderNodeList = errors.SelectNodes("GET");
                            break;
                        case 2:
                            folderNodeList = errors.SelectNodes("DELETE");
                            break;
                        case 3:
                            folderNodeList = errors.SelectNodes("COPYMOVE");
                            break;
                        default:
                            return;
                    }

                    // The delegate is built once and reused. This works because it reads the
                    // captured i and folderNodeList when it runs, and Invoke runs it at once,
                    // before the loop moves on. The caller already runs on the UI thread, so
                    // Invoke runs it inline.
                    Application.Current.Dispatcher.Invoke(processErrorFileDel ?? (processErrorFileDel = () =>
                    {
                        // go through each file in this command
                        foreach (XmlElement node in folderNodeList)
                        {
                            // check for error code
                            ProcessErrorNode(node, i);
                        }
                    }));
                }
            }
        }
        
        /// <summary>
        /// The whole body runs on the UI thread. The errors file is read only when the sync
        /// reported an error and no failures were collected from progress, so the same files are
        /// not listed twice. The error list is shown if it has entries, and "SyncComplete" is then
        /// sent with the code.
        /// </summary>
        void CheckForErrorsDoWork(int error)
        {
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    var serviceLocator1 = Catel.IoC.ServiceLocator.Default;
                    var visualizerService = serviceLocator1.ResolveType<IUIVisualizerService>();

                    if ((error != 0) && _ErrorListModel.FilesInError.Count == 0)
                           ProcessErrorFile();

                    CancelButton(false);
                    BackButton(true);

                    if (_ErrorListModel.FilesInError.Count > 0)
                    {
                        ErrorsListDialogViewModel vm = new ErrorsListDialogViewModel(_ErrorListModel);
                        visualizerService.ShowDialog(vm, null);
                    }

                    var mediator = serviceLocator1.ResolveType<IMessageMediator>();
                    mediator.SendMessage<int>(error, "SyncComplete");
                }
                catch (Exception ex)
                {
                    TTrace.Error.Send(String.Format("Exception with Error Dialog: {0}", ex.Message));
                }
            });

        }

        /// <summary>
        /// The work moves to a new STA thread, which passes it straight to the UI thread. The
        /// sender of "CheckForErrors" therefore does not wait while the error dialog is open.
        /// </summary>
        private void OnCheckForErrors(int error)
        {
            _checkForErrorsThread = new Thread(() => { CheckForErrorsDoWork(error); });
            _checkForErrorsThread.SetApartmentState(ApartmentState.STA);
            _checkForErrorsThread.Start();
        }

        /// <summary>
        /// Handles the connection manager's progress reports. The latest progress is kept on the
        /// App for the STC check in OnActivated. ConnectComplete creates and starts the library
        /// connection. ConnectFailed and some Disconnected cases report the problem and update
        /// ConnectState.
        /// </summary>
        public void CMConnectProgress(int id, ConnectProgress progress)
        {
            TTrace.Debug.Send(String.Format("Elretra CM connect progress: {0}, {1}", id, progress));
            App.Singleton.ConnectProgress = progress;
            if (progress == ConnectProgress.ConnectComplete)
            {
                try
                {
                    ElretraConnection connection = App.Singleton.Cm.GetConnection(id);
                    TTrace.Debug.Send(String.Format("Connection type {0}", connection.ConnectionType));
                }
                catch (Exception ex)
                {
                    TTrace.Error.Send(String.Format("Unexpected exception in CMConnectProgress: {0}", ex.Message));
                }
                // A library connection with this id should not exist yet; one that does is only
                // logged, and a new one is created anyway.
                ultrasyncConnection connection2 = App.Singleton.Ultrasynclib.GetConnection(id);
                if (connection2 != null)
                {
                    TTrace.Warning.Send(String.Format("lib.GetConnection({0}) returned non-null in CMConnectProgress()", id));
                }
                // The library connection uses the connection manager's id, so every later callback
                // carries the same id. The callbacks must be set before Start, so the first prompt
                // and the Connected callback reach this window.
                connection2 = App.Singleton.Ultrasynclib.CreateConnection(id);
                connection2.SetCallbacks(this);

               var serviceLocator = Catel.IoC.ServiceLocator.Default;
               var pws = serviceLocator.ResolveType<IPleaseWaitService>();
               pws.Hide();
               // Next is shown again while the device page is visible; otherwise the page has
               // already moved on.
               if (Page1.Visibility == Visibility.Visible)
                   Application.Current.Dispatcher.Invoke(() => { NextButton(vm1.NextButtonEnabled); });
                connection2.Start();
                connection2 = null;  // remove temp connection

                // After Start the library should know the id; a missing connection is only logged.
                connection2 = App.Singleton.Ultrasynclib.GetConnection(id);
                if (connection2 == null)
                {
                    TTrace.Warning.Send(String.Format("lib.GetConnection({0}) returned null in CMConnectProgress()", id));
                }
                connection2 = null;
            }
            else if (progress == ConnectProgress.ConnectFailed)
            {
                var serviceLocator = Catel.IoC.ServiceLocator.Default;
                var pws = serviceLocator.ResolveType<IPleaseWaitService>();
                pws.Hide();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        if (Page1.Visibility == Visibility.Visible)
                            NextButton(true);
                        var _model = new MetroMessageBoxModel();
                        _model.MessageBoxTitle = Localization.LanguageDictionary.Current.Translate<string>("102", "Text");  // "Connection Failed"
                        _model.MessageBoxMessage1 = Localization.LanguageDictionary.Current.Translate<string>("103", "Text");  // "Connection Failed..."
                        var vm = new MetroMessageBoxDialogViewModel(_model);
                        var visualizerService = serviceLocator.ResolveType<IUIVisualizerService>();
                        visualizerService.ShowDialog(vm, null);
                    }
                    catch (Exception ex)
                    {
                        TTrace.Error.Send(String.Format("Exception with MetroMessageBox Dialog: {0}", ex.Message));
                    }
                }));
                // Failed is set after the message box has closed, because Invoke waits for the
                // dialog.
                App.Singleton.ConnectState = App.Singleton.ConnectionStates.Failed;
            }
            else if (progress == ConnectProgress.Disconnected)
            {
                var serviceLocator = Catel.IoC.ServiceLocator.Default;
                var pws = serviceLocator.ResolveType<IPleaseWaitService>();
                pws.Hide();
                // A drop while Authenticating, on an outgoing id, means the login was refused; a
                // drop while Connecting means the connect failed. Other drops, such as after
                // OnSendDisconnect or a cancelled login, show nothing. For example, a wrong
                // password that the remote end rejects gives the authentication message.
                if ((App.Singleton.ConnectState ==
                    App.Singleton.ConnectionStates.Authenticating) && (id > 0))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            if (Page1.Visibility == Visibility.Visible)
                                NextButton(true);
                            var _model = new MetroMessageBoxModel();
                            _model.MessageBoxTitle = Localization.LanguageDictionary.Current.Translate<string>("99", "Text");  // "Unable to Authenticiate"
                            _model.MessageBoxMessage1 = Localization.LanguageDictionary.Current.Translate<string>("101", "Text");
                            var vm = new MetroMessageBoxDialogViewModel(_model);
                            var visualizerService = serviceLocator.ResolveType<IUIVisualizerService>();
                            visualizerService.ShowDialog(vm, null);
                        }
                        catch (Exception ex)
                        {
                            TTrace.Error.Send(String.Format("Exception with MetroMessageBox Dialog: {0}", ex.Message));
                        }
                    }));
                }
                else if (App.Singleton.ConnectState ==
                         App.Singleton.ConnectionStates.Connecting)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            if (Page1.Visibility == Visibility.Visible)
                                NextButton(true);
                            var _model = new MetroMessageBoxModel();
                            _model.MessageBoxTitle = Localization.LanguageDictionary.Current.Translate<string>("102", "Text");  // "Connection Failed"
                            _model.MessageBoxMessage1 = Localization.LanguageDictionary.Current.Translate<string>("103", "Text");  // "Connection Failed"
                            var vm = new MetroMessageBoxDialogViewModel(_model);
                            var visualizerService = serviceLocator.ResolveType<IUIVisualizerService>();
                            visualizerService.ShowDialog(vm, null);
                        }
                        catch (Exception ex)
                        {
                            TTrace.Error.Send(String.Format("Exception with MetroMessageBox Dialog: {0}", ex.Message));
                        }
                    }));
                }
                App.Singleton.ConnectState = App.Singleton.ConnectionStates.Disconnected;
            }
        }

        // UltrasyncConnectionCallbacks interface methods
        public void UltrasyncConnectProgress(int id, ConnectProgress progress)
        {
            // Authenticating hides the wait box and records the state, so a following Disconnected
            // is reported as a refused login. Disconnected with a negative id removes that
            // incoming connection's entry and detaches its callbacks.
            TTrace.Debug.Send(String.Format("Ultrasync connect progress: {0}, {1}",
                id, progress));
            if (progress == ConnectProgress.Authenticating)
            {
                var serviceLocator = Catel.IoC.ServiceLocator.Default;
                var pws = serviceLocator.ResolveType<IPleaseWaitService>();
                pws.Hide();
                App.Singleton.ConnectState =
                    App.Singleton.ConnectionStates.Authenticating;
            }
            else if (progress == ConnectProgress.Disconnected && id < 0)
            {
                lock (incomingConnectionLock)
                {

                    if (incomingConnections.ContainsKey(id))
                    {
                        IncomingConnection incoming = incomingConnections[id];
                        if (incoming.Connection != null)
                        {
                            // Callbacks are cleared before the reference is dropped, so the
                            // departing connection no longer calls into this window.
                            incoming.Connection.SetCallbacks(null);
                            incoming.Connection = null;
                        }
                        incomingConnections.Remove(id);

                        //force gc of url/html
                        GC.Collect();
                    }
                }
            }
        }


        public UserValidationReturn IsThisUserAllowed(int id,
            string domain, string username, string password, bool bBasic)
        {

            UserValidationReturn uvr;

            // Outgoing connections are always accepted; incoming ones are checked against the user list
            if (id > 0)
            {
                uvr = UserValidationReturn.AcceptUser;
            }
            else
            {
                uvr = UserValidationReturn.UseUserList;

                try
                {
                    // An incoming STC connection that reports itself as the same user is accepted
                    // without the list. Any other type, or any exception during the lookup, leaves
                    // the user list in charge.
                    ElretraConnection lc = App.Singleton.Cm.GetConnection(id);
                    if (lc.ConnectionType == ConnectionType.IntelSTCConnectionType)
                    {
                        STCConnection stc = lc as STCConnection;
                        if (stc != null && stc.isSelf)
                        {
                            TTrace.Error.Send("STC is self, accepting connection");
                            uvr = UserValidationReturn.AcceptUser;
                        }
                        else
                        {
                            TTrace.Error.Send("STC not self, fall back to our authentication");
                        }
                    }
                }
                // ignore and fall back to our authentication
                catch { uvr = UserValidationReturn.UseUserList; }

            }

            return uvr;
        }

        /// <summary>
        /// Runs the login dialog on the UI thread while the calling STA thread waits in Invoke. OK
        /// stores the credentials and counts a try; cancel or close resets the count and sets the
        /// abort flag.
        /// </summary>
        void AuthenticateDialogDoWork()
        {

            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    DevicePageViewModel vm1 = Page1.ViewModel as DevicePageViewModel;
                    if (vm1 != null)
                    {
                        String deviceName = vm1.SelectedDevice2.DeviceName;

                        var vm = new AuthenticationDialogViewModel(deviceName);

                        var serviceLocator = Catel.IoC.ServiceLocator.Default;
                        var mediator = serviceLocator.ResolveType<IMessageMediator>();
                        var visualizerService = serviceLocator.ResolveType<IUIVisualizerService>();
                        bool? result = visualizerService.ShowDialog(vm, null);
                        // GetValueOrDefault is true only for a dialog result of true, so null and
                        // false both take the cancel branch.
                        if (result.GetValueOrDefault() && result.HasValue == true)
                        {

                            _userName = vm.AuthenticateModel.Username;
                            _password = vm.AuthenticateModel.Password;
                            App.Singleton.AuthenticationTries++;
                        }
                        else
                        {
                            App.Singleton.AuthenticationTries = 0;
                            _abortConnection = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    TTrace.Error.Send(string.Format("Exception with Authentication Dialog: {0}", ex.Message));
                }
            });
        }

        //return true to continue, false to abort the connection
        public bool authenticationPromptCallback(int id, out string domain,
            out string username, out string password, ref AuthenticationType type)
        {
            // The out values start empty. An incoming prompt (id 0 or below), or an outgoing
            // prompt that arrives while a dialog is already open, therefore returns empty
            // credentials with basic authentication and true.
            domain = "";
            username = "";
            password = "";

            if (id > 0)  // outgoing connection
            {
                _outGoingConnectionId = id;

                // The command line's password answers the first prompt instead of the dialog.
                if (App.Singleton.Password != "" && !_commandLineLoginUsed)
                {
                    // For example, with --password given, the first prompt sends the command-line
                    // user and password. If the remote end asks again, the dialog opens.
                    _commandLineLoginUsed = true;
                    username = App.Singleton.Username;
                    password = App.Singleton.Password;
                    type = AuthenticationType.BasicAuthentication;
                    return true;
                }

                if (!_authenticateDialogDisplaying)
                {
                    _authenticateDialogDisplaying = true;
                    // STA is set on the dialog thread, although AuthenticateDialogDoWork passes
                    // the dialog itself on to the UI thread.
                    _authenticateDialogThread = new Thread(AuthenticateDialogDoWork);
                    _authenticateDialogThread.SetApartmentState(ApartmentState.STA);
                    _authenticateDialogThread.Start();
                    // Join blocks the library's callback thread until the user closes the dialog.
                    // The dialog itself runs on the UI thread through Dispatcher.Invoke in
                    // AuthenticateDialogDoWork.
                    _authenticateDialogThread.Join();
                    _authenticateDialogDisplaying = false;

                    // On cancel, ConnectState becomes Disconnected, so the drop that follows shows
                    // no error box. The flag is cleared for the next connection, and false aborts
                    // this one.
                    if (_abortConnection)
                    {
                        App.Singleton.ConnectState = App.Singleton.ConnectionStates.Disconnected;
                        _abortConnection = false;
                        return false;
                    }

                    domain = WizardWindow._domain;
                    username = _userName;
                    password = _password;
                }
            }

            type = AuthenticationType.BasicAuthentication;
            // The password is logged only as a mask, and only when it is not empty.
            TTrace.Debug.Send(String.Format("authenticationPromptCallback({0}, {1}, {2}, {3}, {4})",
                id, domain, username, String.IsNullOrEmpty(password) ? "" : "********", type));
            return true;  // send back to Ultrasync
        }

        /// <summary>
        /// Called for every connection that comes up. Incoming connections, and outgoing ones
        /// answering "Waiting for Poll", are recorded and announced, and the method returns there.
        /// A normal outgoing connection shows the folder-pairs page, lists the remote roots onto
        /// the second device and initialises the page.
        /// </summary>
        public void UltrasyncConnected(int id, string remoteName, string uniqueID, string action, string actionData, ref bool ret)
        {
            TTrace.Debug.Send(String.Format("Connected to {0}({1})",
                remoteName, id < 0 ? "Incoming" : "Outgoing"));
            // Reaching here marks the connect as done, so later drops are no longer reported as
            // failed logins.
            App.Singleton.ConnectState = App.Singleton.ConnectionStates.Connected;
            App.Singleton.AuthenticationTries = 0;

            if (action.Length > 0)
            {
                TTrace.Debug.Send(String.Format("Remote requests: {0}", action));
            }

            ultrasyncConnection conn = App.Singleton.Ultrasynclib.GetConnection(id);
            if (conn == null)
            {
                return;
            }

            // A poll request is handled like an incoming connection, even on a positive id.
            if ( id < 0 || action == "Waiting for Poll" )
            {
                bool lockTaken = false;
                try
                {
                    // Monitor.Enter with lockTaken and the finally below release the lock only if
                    // it was taken, which is the same thing lock does.
                    Monitor.Enter(incomingConnectionLock, ref lockTaken);
                    if (bIgnoreIncomingConnection)
                    {
                        // Setting ret to false refuses the connection back to the library.
                        ret = false;
                    }
                    else
                    {
                        String title = Localization.LanguageDictionary.Current.Translate<string>("0", "Text");
                        String msg = String.Format(Localization.LanguageDictionary.Current.Translate<string>("86", "Text"), remoteName);
                        // Show balloon in taskbar. The icon is a property of the window's thread,
                        // so the balloon is shown from there.
                        Dispatcher.BeginInvoke(new Action(() =>
                            MyNotifyIcon.ShowNotification(title, msg)));
                        // A repeated id keeps its first entry; the balloon is still shown again.
                        if (!incomingConnections.ContainsKey(id))
                        {
                            try
                            {
                                IncomingConnection incoming = new IncomingConnection();
                                incoming.Connection = conn;

                                incomingConnections[id] = incoming;
                            }
                            catch (Exception ex)
                            {
                                TTrace.Error.Send(String.Format(
                                    "Error saving incoming connection data: {0}", ex.Message));
                                ret = false;
                            }
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(incomingConnectionLock);
                    }
                }
                conn = null;
                return; // Incoming connection; don't process outgoing-only (poll) commands
            }

            // Outgoing connection:

            // save connection so we can cancel it later
            _outGoingConnectionId = id;

            // Invoke waits until the folder-pairs page is shown before the roots are listed into
            // it.
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    OnConnected(true); //Outgoing
                }
                catch (Exception ex)
                {
                    TTrace.Error.Send(string.Format("Exception with page2: {0}", ex.Message));
                }
            });

            // Send a List command with DirectoriesOnly to get access to the folders
            // on a device
            try
            {
                // Only directories are listed. Hidden and system entries are left out when
                // PathHelper reports such files as hidden.
                ListFlags lflags = ListFlags.DirectoriesOnly;
                if (PathHelper.AreHiddenFilesHidden() == true)
                    lflags |= ListFlags.ExcludeHidden;
                if (PathHelper.AreSystemFilesHidden() == true)
                    lflags |= ListFlags.ExcludeSystem;
                // A reconnect lists the roots afresh, so the ones of the last connect go first.
                vm2.Device2.TopFolders.Clear();
                // List returns the path of an XML result file, or null when there is nothing to
                // read.
                string file = conn.List("*", lflags,
                    4, // Entry points only
                    -1, -1); // Use default SSL timeouts
                if (file != null)
                {
                    TTrace.Debug.Send(String.Format("List file: {0}", file));

					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.XmlResolver = null;
					xmlDoc.Load(file);
					// Stays true unless the result holds the SUPER_NOTHING root. In that case no
					// extra Other entry is added below.
					bool bGetAllRemoteRoots = true;
					if ( xmlDoc.DocumentElement != null )
					{
						// Each Directory element under /Response/LS carries a csidl attribute and
						// its path in a CDATA first child; elements without the CDATA are skipped.
						XmlNode responseNode = xmlDoc.DocumentElement.SelectSingleNode("/Response/LS");
                        
						if ( responseNode != null )
						{
							XmlNodeList dirnodelist = responseNode.SelectNodes("Directory");
                            foreach (XmlElement dirNode in dirnodelist)
                            {
								string winType = "regular";
                                String csidl = dirNode.GetAttribute("csidl");
                                XmlNode CPNode = dirNode.ChildNodes[0];
                                if ((CPNode is XmlCDataSection))
                                {
                                    XmlCDataSection CPXmlCDataSection = (CPNode as XmlCDataSection);
                                    string cp = CPXmlCDataSection.Value;
                                    // Every backslash is removed from the path text before it
                                    // becomes the root.
                                    cp = cp.Replace(@"\", "");

                                    FolderModel fm = new FolderModel();

                                    String superStr = "[";

                                    // A known csidl sets the folder type, stores the root on the
                                    // App and, for most types, sets the matching named folder on
                                    // the second device. Any unknown value is treated as a drive.
                                    // The label is the translated name in square brackets.
                                    switch (csidl)
                                    {
                                        case "16389": // SUPER_DOCUMENTS
                                            winType = "Documents";
                                            fm.FolderType = FolderModel.FolderTypes.Documents;
                                            App.Singleton.RemoteDocumentsRoot = cp;
                                            superStr += Localization.LanguageDictionary.Current.Translate<string>("13", "Text");
                                            if (vm2 != null)
                                                vm2.Device2.DocumentsFolder = fm;
                                            break;
                                        case "16397": // SUPER_MUSIC
                                            winType = "Music";
                                            fm.FolderType = FolderModel.FolderTypes.Music;
                                            App.Singleton.RemoteMusicRoot = cp;
                                            superStr += Localization.LanguageDictionary.Current.Translate<string>("11", "Text");
                                            if (vm2 != null)
                                                vm2.Device2.MusicFolder = fm;
                                            break;
                                        case "16423": // SUPER_PICTURES
                                            winType = "Pictures";
                                            fm.FolderType = FolderModel.FolderTypes.Pictures;
                                            App.Singleton.RemotePicturesRoot = cp;
                                            superStr += Localization.LanguageDictionary.Current.Translate<string>("10", "Text");
                                            if (vm2 != null)
                                                vm2.Device2.PicturesFolder = fm;
                                            break;
                                        case "16398": // SUPER_VIDEO
                                            winType = "Videos";
                                            fm.FolderType = FolderModel.FolderTypes.Video;
                                            App.Singleton.RemoteVideoRoot = cp;
                                            superStr += Localization.LanguageDictionary.Current.Translate<string>("12", "Text");
                                            if (vm2 != null)
                                                vm2.Device2.VideoFolder = fm;
                                            break;
                                        case "16384": // SUPER_DESKTOP
                                            winType = "Desktop";
                                            fm.FolderType = FolderModel.FolderTypes.Desktop;
                                            superStr += Localization.LanguageDictionary.Current.Translate<string>("14", "Text");
                                            App.Singleton.RemoteDesktopRoot = cp;
                                            break;
                                        case "65537": // SUPER_NOTHING
                                            winType = "Other";
                                            fm.FolderType = FolderModel.FolderTypes.Other;
                                            superStr += Localization.LanguageDictionary.Current.Translate<string>("14", "Text");
                                            App.Singleton.RemoteDesktopRoot = cp;
                                            bGetAllRemoteRoots = false;
                                            if (vm2 != null)
                                                vm2.Device2.OtherFolder = fm;
                                            break;
                                        default:
                                            winType = "Drive?";
                                            fm.FolderType = FolderModel.FolderTypes.Drive;
                                            superStr += Localization.LanguageDictionary.Current.Translate<string>("14", "Text");
                                            break;

                                    }

                                    superStr += "]";
                                    fm.FolderName = superStr;
                                    fm.FolderRoot = cp;
                                    fm.bIsRoot = true;
                                    fm.IsLocal = false;
                                    fm.ConnectionID = id;
                                    // The folder name is only used in the log line below. For
                                    // example, "//?/C:/" ends in a separator, so GetFileName gives
                                    // "", and the prefix rule turns it into "C:/".
                                    string folder = Path.GetFileName(cp);
                                    // work around windows path bug dealing with directories that can't have a trailing backslash
                                    if (folder == "" && cp.Length > 4 && cp.Substring(0, 4) == "//?/")
                                        folder = cp.Substring(4);
                                    TTrace.Debug.Send("Path: " + cp + " - folder: " + folder + " - Type: " + winType);

                                    vm2.Device2.TopFolders.Add(fm);
                                }
                            }
						}
					}

					// The extra Other entry has an empty root. It also becomes the device's
					// OtherFolder, so the device always offers one.
					if (bGetAllRemoteRoots )
					{
						// DCA's are not getting this right, so add an "OTHER" icon extra
						FolderModel fm = new FolderModel();
                        fm.FolderName = "[" + Localization.LanguageDictionary.Current.Translate<string>("14", "Text") + "]";
                        fm.FolderType = FolderModel.FolderTypes.Other;
						fm.FolderRoot = "";
						fm.bIsRoot = true;
						fm.IsLocal = false;
						fm.ConnectionID = id;
						vm2.Device2.TopFolders.Add(fm);
						vm2.Device2.OtherFolder = fm;
					}

					// ProcessErrorFile later finds the connection through this id. It is set only
					// when the list returned a file.
					vm2.Device2.ConnectionID = id;
                }
            }
            catch (Exception ex)
			{
				TTrace.Error.Send(String.Format("Unexpected exception listing: {0}, {1}",
					"*", ex.Message));
			}
            // The page is initialised on the UI thread after the roots are in place, and the
            // delete toggle is made to match the view model.
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    vm2.Init();
                    btnPropagateDelete.IsChecked = vm2.PropagateDeletes;
                    // With --Run the wizard goes on to the sync page as Next does.
                    if (App.Singleton.Run)
                        GoNext(this, null);
                }
                catch (Exception ex)
                {
                    TTrace.Error.Send(string.Format("Exception with page2: {0}", ex.Message));
                }
            });
        }

        /// <summary>
        /// Only outgoing connections (positive ids) are handled; incoming progress is only logged.
        /// Progress is passed on as mediator messages, failures go into the error list, and the
        /// return value tells the library whether to go on or cancel everything.
        /// </summary>
        public CallbackReturn ProgressCallback(int connectionID,
            UltrasyncProgress _event, string path, int iFileIndex, ulong bytes, int status, bool bRemote)
        {
            TTrace.Debug.Send(String.Format("ProgressCallback: {0}, {1}, {2}, {3}, {4}",
                connectionID, _event, path, bytes, status));


			// outgoing transfers
			if(connectionID > 0)
			{
				var serviceLocator = Catel.IoC.ServiceLocator.Default;
				var mediator = serviceLocator.ResolveType<IMessageMediator>();

				// transfer events
				if((int)_event >= (int)UltrasyncProgress.SendingFile &&
				   this.vm3 != null &&
                   this.vm3.ToFiles != null)
				{
					if(_event == UltrasyncProgress.SendingFile ||
					   _event == UltrasyncProgress.FileSent)
                    {
                        // The tag is "S" followed by the path, for example "S/home/a.txt", and
                        // carries the byte count. Sent files under the engine folder are matched
                        // by prefix and skipped.
                        if (path.StartsWith(_ultraSyncPath) == false)
                        {
                            string descr = "S" + path;
                            mediator.SendMessage<ulong>(bytes, descr);

                            if (_event == UltrasyncProgress.FileSent)
                            {
                                mediator.SendMessage<int>(0, "FileSent");
                            }
                            DoEvents();
                        }
					}
					else if(_event == UltrasyncProgress.ReceivingFile ||
							_event == UltrasyncProgress.FileReceiveStatus)
					{
                        // Received files are tagged "R" plus the path. Here any path containing
                        // the engine folder is skipped, not only those starting with it.
                        if (path.Contains(_ultraSyncPath) == false)
                        {
                            string descr = "R" + path;
                            mediator.SendMessage<ulong>(bytes, descr);

                            if (_event == UltrasyncProgress.FileReceiveStatus)
                            {
                                mediator.SendMessage<int>(0, "FileReceived");
                            }
                        }
                        DoEvents();
					}
					else if(_event == UltrasyncProgress.FileDeleteStatus)
					{
						mediator.SendMessage<int>(0, "FileDeleted");
					}
					else if(_event == UltrasyncProgress.FileMoveStatus)
					{
						mediator.SendMessage<int>(0, "FileRenamed");
					}
				}
				// Listing totals reuse the arguments: bytes carries the size, status the folder
				// count and iFileIndex the file count.
				if(_event == UltrasyncProgress.LsRunningTotals &&
					connectionID > 0)
				{
					mediator.SendMessage<ulong>(bytes, "RemoteSize");
					mediator.SendMessage<int>(status, "RemoteFolders");
					mediator.SendMessage<int>(iFileIndex, "RemoteFiles");
					DoEvents();
				}

				// Display errors
				if( (status < 0) ||
					(status > 1))
				{
                        if (connectionID > 0 && path != null)
                        {
                            if (path.StartsWith(_ultraSyncPath) == false)
                            {
                                FileInErrorModel fiem = new FileInErrorModel();
                                fiem.FileName = System.IO.Path.GetFileName(path);
                                fiem.FilePath = path;
                                fiem.Error = PathHelper.ErrorToText(status);
                                // The count and the shared error list are changed on the UI
                                // thread, where the dialog later reads them. Invoke waits for
                                // that, so entries keep the order of the callbacks.
                                this.Dispatcher.Invoke(() =>
                                {
                                    try
                                    {
                                        vm3 = Page3.ViewModel as SyncViewModel;
                                        if (vm3 != null)
                                        {
                                            vm3.Errors = vm3.Errors + 1;
                                        }
                                        _ErrorListModel.FilesInError.Add(fiem);
                                    }
                                    catch (Exception ex)
                                    {
                                        TTrace.Error.Send(String.Format("Error adding error file: {0}", ex.Message));
                                    }
                                });
                                
                            }
                            else
                                TTrace.Warning.Send(String.Format("Error getting file: {0}", path));
                        }		
				}
			}

            // Tells Ultrasync we're still OK -- never time out
            if (_bCancelTransfer)
				return CallbackReturn.CancelAllTransfers;
            // Continue is returned unless Cancel has set _bCancelTransfer.
            return CallbackReturn.ContinueOperation;
        }

        /// <summary>
        /// Records the preview file of an incoming connection; ids that are not in the dictionary,
        /// and outgoing ids, are ignored.
        /// </summary>
        public void PreviewReady(int connectionID, string filepath)
        {
            if (connectionID < 0)  // incoming
            {
                lock (incomingConnectionLock)
                {
                    if (incomingConnections.ContainsKey(connectionID))
                    {
                        incomingConnections[connectionID].PreviewPath = filepath;
                        TTrace.Debug.Send(String.Format(
                            "Connection {0}: preview ready at {1}",
                            connectionID, filepath));
                    }
                }
            }
        }

        /// <summary>
        /// Same as PreviewReady, but for the errors file.
        /// </summary>
        public void ErrorsReady(int connectionID, string filepath)
        {
            if (connectionID < 0)  // incoming
            {
                lock (incomingConnectionLock)
                {
                    if (incomingConnections.ContainsKey(connectionID))
                    {
                        incomingConnections[connectionID].ErrorsPath = filepath;
                        TTrace.Debug.Send(String.Format(
                            "Connection {0}: errors ready at {1}",
                            connectionID, filepath));
                    }
                }
            }
        }

        public bool TransferStatus(int connectionID, int status)
        {
            TTrace.Debug.Send(String.Format("Transfer status: connection {0}, status {1}",
                connectionID, status));
            // Logs the status and always returns false.
            return false;
        }
        public void SyncComplete(int connectionID)
        {
            TTrace.Debug.Send(String.Format("Sync is complete on connection {0}", connectionID));
        }

        // Called at the beginning of a synchronization
        public string RequestConflictResolutions(int connectionID)
        {
            // With both flags true, the string is "0,2,1,1;": four comma-separated fields ending
            // in a semicolon.
            bool bSkipHiddenAndSystem = true;
            bool bSkipTempFilesPathFiles = true;
            string resolution =
				"0,"+				// Resolution bitfield which tells the user about errors, but automatically resolves conflicts
                "2,"+               // Resolution bitfield which prevents errors from being seen but shows conflicts
                (bSkipHiddenAndSystem ? "1" : "0") + "," + // "skip hidden/system" - "true": don't transfer hidden/system files
                (bSkipTempFilesPathFiles ? "1" : "0") + ";";  // "skip temp/path" - "true": don't transfer temp files
            TTrace.Debug.Send("GetConflictResolutions returning: " + resolution);
            return resolution;
        }

        private void MetroWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// While the settings flyout is open, any mouse press in the window, including inside the
        /// flyout, sends "CloseFlyout" after 200 ms. The press itself is handled before the flyout
        /// closes.
        /// </summary>
        private void MetroWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.Flyouts[0].IsOpen == true)
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += new DoWorkEventHandler(
                    delegate(object senderBG, DoWorkEventArgs eBG)
                    {
                        Thread.Sleep(200);
                    }
                );

                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                    delegate(object senderBG, RunWorkerCompletedEventArgs eBG)
                    {
                        var serviceLocator = Catel.IoC.ServiceLocator.Default;
                        var mediator = serviceLocator.ResolveType<IMessageMediator>();
                        mediator.SendMessage<int>(0, "CloseFlyout");
                    }
                );

                bw.RunWorkerAsync();
            }
        }

        private void MetroWindow_Closing(object sender, CancelEventArgs e)
        {
            // Saves the settings, including the registration fields written in OnActivated.
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Passes the delete toggle to FolderPairsViewModel.OnPropagateDeletes; the view model
        /// reads the page again, because the field may be out of date.
        /// </summary>
        private void DeleteDoChecked(object sender, RoutedEventArgs e)
        {
            vm2 = Page2.ViewModel as FolderPairsViewModel;
            if (vm2 != null)
            {
                vm2.OnPropagateDeletes(true);
            }
        }
        private void DeleteDoUnChecked(object sender, RoutedEventArgs e)
        {
            vm2 = Page2.ViewModel as FolderPairsViewModel;
            if (vm2 != null)
            {
                vm2.OnPropagateDeletes(false);
            }
        }
    }
}
