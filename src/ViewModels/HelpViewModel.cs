  /*
   * Backs a help screen. The constructor reads the program's serial number and assembly version
   * into properties that Catel maps onto a HelpModel, and chooses which serial-number fields are
   * visible. Four commands are wired in the constructor: two open localized addresses through the
   * shell, one publishes a completion message, and one runs a synchronous update check. The update
   * check posts to a localized address and scans the reply for a Version= line. If that version is
   * newer than this assembly, it opens a download page; otherwise caught failures are logged and a
   * no-update dialog is shown.
   */
  using System;
  using System.Diagnostics;
  using System.IO;
  using System.Net;
  using System.Reflection;
  using System.Text;
  using System.Windows;
  using Catel.Data;
  using Catel.IoC;
  using Catel.MVVM;
  using Catel.Messaging;
  using Catel.MVVM.Services;
  using RalleVan.Localization;
  using RalleVan.Models;
  using TraceTool;

  namespace RalleVan.ViewModels {
    public class HelpViewModel : ViewModelBase {
        /// <summary>
        /// Defaults are set first for a serial that does not start with W, and the W branch below
        /// overwrites only the values that differ, so moving the defaults after the branch would
        /// undo it.
        /// </summary>
        public HelpViewModel() {
            var thisVersionNumber = new Version();
            ProgramVersion = thisVersionNumber.ToString();
            // ProgramVersion ends up as the version of the assembly containing this class,
            // formatted by Version.ToString.
            ProgramVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            DoClose = new Command(OnDoCloseExecute);
            DoGetHelp = new Command(OnDoGetHelpExecute);
            DoUserGuide = new Command(OnDoUserGuideExecute);
            DoGetUpdates = new Command(OnDoGetUpdatesExecute);
            // Collapsed removes the Android field from layout, while Hidden keeps the space of the
            // OS X and renewal fields reserved; the W branch makes all three Visible.
            ShowAndroidSerialNumber = Visibility.Collapsed;
            ShowOSXSerialNumber = Visibility.Hidden;
            ShowRenewalText = Visibility.Hidden;
            WindowsSerialNumberText = LanguageDictionary.Current.Translate<string>("219");
            ShowSingleWindowsSerialNumber = Visibility.Visible;
            ShowMultiWindowsSerialNumber = Visibility.Hidden;
            // Trailing NUL characters are stripped after the length test, so a serial made only of
            // NULs passes the test but leaves WindowsSerialNumber empty; that fails the W check
            // and keeps every default.
            if (App.Singleton.SerialNumber.Length > 0) {
                WindowsSerialNumber = App.Singleton.SerialNumber.TrimEnd('\0');
                if (WindowsSerialNumber.StartsWith("W")) {
                    WindowsSerialNumberText = LanguageDictionary.Current.Translate<string>("210");
                    ShowMultiWindowsSerialNumber = Visibility.Visible;
                    ShowSingleWindowsSerialNumber = Visibility.Hidden;
                    ShowAndroidSerialNumber = Visibility.Visible;
                    ShowOSXSerialNumber = Visibility.Visible;
                    AndroidSerialNumber = WindowsSerialNumber;
                    ShowRenewalText = Visibility.Visible;
                    // The other serials copy the Windows one with only the first character
                    // replaced, so W1234 gives A1234 for Android and M1234 for OS X; StringBuilder
                    // allows the in-place change that a string would not.
                    var sb = new StringBuilder(AndroidSerialNumber);
                    sb[0] = 'A';
                    AndroidSerialNumber = sb.ToString();
                    OSXSerialNumber = WindowsSerialNumber;
                    var sb1 = new StringBuilder(OSXSerialNumber);
                    sb1[0] = 'M';
                    OSXSerialNumber = sb1.ToString();
                }
            } else {
                // With no serial at all, the serial field shows localized text instead, and the
                // visibility defaults stay.
                WindowsSerialNumber = LanguageDictionary.Current.Translate<string>("216");
            }
        }

        public override string Title {
            get {
                return "View model title";
            }
        }

        #region Model

        /// <summary>
        /// Catel treats this as the model behind the ViewModelToModel properties below; the private
        /// setter keeps assignment inside this class.
        /// </summary>
        [Model]
        public HelpModel HelpModel {
            get {
                return GetValue<HelpModel>(HelpModelProperty);
            }
            private set {
                SetValue(HelpModelProperty, value);
            }
        }

        public static readonly PropertyData HelpModelProperty = RegisterProperty("HelpModel", typeof(HelpModel), null);
        #endregion Model

        #region ViewModelToModel
        /// <summary>
        /// Each ViewModelToModel property is mapped by Catel to the HelpModel property of the same
        /// name, and the constructor's assignments go through these setters.
        /// </summary>
        [ViewModelToModel("HelpModel")]
        public string ProgramVersion {
            get {
                return GetValue<string>(ProgramVersionProperty);
            }
            set {
                SetValue(ProgramVersionProperty, value);
            }
        }

        public static readonly PropertyData ProgramVersionProperty = RegisterProperty("ProgramVersion", typeof(string), null);

        [ViewModelToModel("HelpModel")]
        public string AndroidSerialNumber {
            get {
                return GetValue<string>(AndroidSerialNumberProperty);
            }
            set {
                SetValue(AndroidSerialNumberProperty, value);
            }
        }

        public static readonly PropertyData AndroidSerialNumberProperty = RegisterProperty("AndroidSerialNumber", typeof(string), null);

        [ViewModelToModel("HelpModel")]
        public string WindowsSerialNumber {
            get {
                return GetValue<string>(WindowsSerialNumberProperty);
            }
            set {
                SetValue(WindowsSerialNumberProperty, value);
            }
        }

        public static readonly PropertyData WindowsSerialNumberProperty = RegisterProperty("WindowsSerialNumber", typeof(string), null);

        [ViewModelToModel("HelpModel")]
        public string WindowsSerialNumberText {
            get {
                return GetValue<string>(WindowsSerialNumberTextProperty);
            }
            set {
                SetValue(WindowsSerialNumberTextProperty, value);
            }
        }

        public static readonly PropertyData WindowsSerialNumberTextProperty = RegisterProperty("WindowsSerialNumberText", typeof(string), null);

        /// <summary>
        /// ShowSingleWindowsSerialNumber and ShowMultiWindowsSerialNumber are set opposite to each
        /// other in every constructor path, so exactly one Windows serial layout is visible.
        /// </summary>
        [ViewModelToModel("HelpModel")]
        public Visibility ShowSingleWindowsSerialNumber {
            get {
                return GetValue<Visibility>(ShowSingleWindowsSerialNumberProperty);
            }
            set {
                SetValue(ShowSingleWindowsSerialNumberProperty, value);
            }
        }

        public static readonly PropertyData ShowSingleWindowsSerialNumberProperty = RegisterProperty("ShowSingleWindowsSerialNumber", typeof(Visibility), null);

        [ViewModelToModel("HelpModel")]
        public Visibility ShowMultiWindowsSerialNumber {
            get {
                return GetValue<Visibility>(ShowMultiWindowsSerialNumberProperty);
            }
            set {
                SetValue(ShowMultiWindowsSerialNumberProperty, value);
            }
        }

        public static readonly PropertyData ShowMultiWindowsSerialNumberProperty = RegisterProperty("ShowMultiWindowsSerialNumber", typeof(Visibility), null);

        [ViewModelToModel("HelpModel")]
        public string OSXSerialNumber {
            get {
                return GetValue<string>(OSXSerialNumberProperty);
            }
            set {
                SetValue(OSXSerialNumberProperty, value);
            }
        }

        public static readonly PropertyData OSXSerialNumberProperty = RegisterProperty("OSXSerialNumber", typeof(string), null);

        [ViewModelToModel("HelpModel")]
        public Visibility ShowAndroidSerialNumber {
            get {
                return GetValue<Visibility>(ShowAndroidSerialNumberProperty);
            }
            set {
                SetValue(ShowAndroidSerialNumberProperty, value);
            }
        }

        public static readonly PropertyData ShowAndroidSerialNumberProperty = RegisterProperty("ShowAndroidSerialNumber", typeof(Visibility), null);

        [ViewModelToModel("HelpModel")]
        public Visibility ShowOSXSerialNumber {
            get {
                return GetValue<Visibility>(ShowOSXSerialNumberProperty);
            }
            set {
                SetValue(ShowOSXSerialNumberProperty, value);
            }
        }

        public static readonly PropertyData ShowOSXSerialNumberProperty = RegisterProperty("ShowOSXSerialNumber", typeof(Visibility), null);

        /// <summary>
        /// Visible only when the serial starts with W; otherwise it stays Hidden.
        /// </summary>
        [ViewModelToModel("HelpModel")]
        public Visibility ShowRenewalText {
            get {
                return GetValue<Visibility>(ShowRenewalTextProperty);
            }
            set {
                SetValue(ShowRenewalTextProperty, value);
            }
        }

        public static readonly PropertyData ShowRenewalTextProperty = RegisterProperty("ShowRenewalText", typeof(Visibility), null);
        #endregion
        #region Commands

        /// <summary>
        /// Gets the DoClose command.
        /// </summary>
        public Command DoClose {
            get;
            private set;
        }

        /// <summary>
        /// Method to invoke when the DoClose command is executed.
        /// </summary>
        private void OnDoCloseExecute() {
            // Publishes int 0 under the HelpComplete tag through the Catel message mediator; this
            // method closes nothing itself.
            var messageMediator = GetService<IMessageMediator>();
            messageMediator.SendMessage(0, "HelpComplete");
        }
        /// <summary>
        /// Gets the DoGetHelp command.
        /// </summary>
        public Command DoGetHelp {
            get;
            private set;
        }

        /// <summary>
        /// Method to invoke when the DoGetHelp command is executed.
        /// </summary>
        private void OnDoGetHelpExecute() {
            // The address is read from the current language dictionary, so it follows the active
            // language.
            var url = LanguageDictionary.Current.Translate<string>("115");
            try {
                // UseShellExecute lets the shell open the string with its registered handler
                // instead of treating it as an executable path; both caught exceptions are
                // swallowed, so a failed launch just returns.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            } catch (InvalidPropertyException) {
            } catch (System.ComponentModel.Win32Exception) {
                // No program is registered to open the address.
            }
        }

        /// <summary>
        /// Gets the DoUserGuide command.
        /// </summary>
        public Command DoUserGuide {
            get;
            private set;
        }

        /// <summary>
        /// Method to invoke when the DoUserGuide command is executed.
        /// </summary>
        private void OnDoUserGuideExecute() {
            // Same launch pattern as the help command, reading a different localized key.
            var url = LanguageDictionary.Current.Translate<string>("145");
            try {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            } catch (InvalidPropertyException) {
            } catch (System.ComponentModel.Win32Exception) {
                // No program is registered to open the address.
            }
        }

        /// <summary>
        /// Gets the DoGetUpdates command.
        /// </summary>
        public Command DoGetUpdates {
            get;
            private set;
        }

        /// <summary>
        /// Method to invoke when the DoGetUpdates command is executed.
        /// </summary>
        private void OnDoGetUpdatesExecute() {
            // uri is the endpoint that is queried, and url is the page opened when a newer version
            // is found.
            var uri = LanguageDictionary.Current.Translate<string>("181");
            var url = LanguageDictionary.Current.Translate<string>("182");
            // The running version is appended after &vs= only when an update is found, giving for
            // example the base address followed by &vs=2.0.5.0.
            url += "&vs=";

            var theRequest = (HttpWebRequest)WebRequest.Create(uri);
            var encoding = new ASCIIEncoding();
            // The body is a single ASCII space, so ContentLength becomes 1.
            var requestData = encoding.GetBytes(" ");
            theRequest.Method = "POST";
            theRequest.ContentType = "application/x-www-form-urlencoded";
            theRequest.ContentLength = requestData.Length;
            try {
                // The request stream is written and disposed before GetResponse, which sends the
                // request and blocks the caller until a reply or an error arrives.
                using (Stream newStream = theRequest.GetRequestStream()) {
                    newStream.Write(requestData, 0, requestData.Length);
                }
                using var theResponse = (HttpWebResponse)theRequest.GetResponse();
                var streamResponse = theResponse.GetResponseStream();
                if (streamResponse != null) {
                    try {
                        using var streamReader = new StreamReader(streamResponse);
                        string inputLine;
                        // Every line is scanned; lines without Version=, matched
                        // case-insensitively, are skipped, and the first line with a newer version
                        // ends the method.
                        while ((inputLine = streamReader.ReadLine()) != null) {
                            int x = inputLine.IndexOf("Version=", StringComparison.OrdinalIgnoreCase);
                            if (x != -1) {
                                string version = inputLine.Substring(x + 8);
                                try {
                                    var curVersionNumber = new Version(version);
                                    var thisVersionNumber = Assembly.GetExecutingAssembly().GetName().Version;
                                    // An equal or older version keeps the loop running, so a later
                                    // Version= line can still trigger the update.
                                    if (curVersionNumber > thisVersionNumber) {
                                        url += thisVersionNumber.ToString();
                                        // Returning here skips the no-update dialog; if
                                        // Process.Start throws, the handler below logs it as a
                                        // version error and the scan continues with the next line.
                                        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                                        return;
                                    }
                                } catch (Exception e) {
                                // A version text that cannot be parsed, such as empty or
                                // non-numeric text, is logged for that line only, without stopping
                                // the scan.
                                TTrace.Error.Send(string.Format("Exception reading version: {0}", e.Message));
                                }
                            }
                        }
                    } catch (Exception e) {
                        // An error while reading ends the scan, and the method falls through to
                        // the no-update dialog.
                        TTrace.Error.Send(string.Format("Exception getting stream reader: {0}", e.Message));
                    }
                }
            } catch (WebException we) {
                // WebException.Response is null when no HTTP reply arrived, as on a connection
                // failure; using accepts null and the as-cast then skips logging, so that case
                // shows only the dialog.
                using (WebResponse response = we.Response) {
                    var httpResponse = response as HttpWebResponse;
                    if (httpResponse != null) {
                        using (Stream data = response.GetResponseStream()) {
                            if (data != null) {
                                using (var reader = new StreamReader(data)) {
                                    string text = reader.ReadToEnd();
                                    // The status code and response body go to the trace log and
                                    // are also echoed to the console.
                                    TTrace.Error.Send(string.Format("Update Check Exception: Code {0} Message: {1}", httpResponse.StatusCode, text));
                                    Console.WriteLine(text);
                                }
                            }
                        }
                    }
                }
            }
            // Reached when no update page was opened and no uncaught exception escaped: no newer
            // version, no Version= line, or a logged failure.
            var noUpdateMessage = new MetroMessageBoxModel {
                MessageBoxTitle = LanguageDictionary.Current.Translate<string>("183"),
                MessageBoxMessage1 = LanguageDictionary.Current.Translate<string>("184")
            };
            var noUpdateDialog = new MetroMessageBoxDialogViewModel(noUpdateMessage);
            var serviceLocator = ServiceLocator.Default;
            // The visualizer service comes from Catel's default service locator and shows the
            // dialog view model wrapping the localized title and message.
            var uiVisualizerService = serviceLocator.ResolveType<IUIVisualizerService>();
            uiVisualizerService.ShowDialog(noUpdateDialog);
        }

        #endregion
    }
  }
