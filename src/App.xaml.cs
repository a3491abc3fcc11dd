/*
 * Starts the WPF application and sets up shared connection state. A named global mutex makes a
 * second launch exit at once. Localization dictionaries are then registered and a culture is
 * chosen. Next a process-wide singleton loads the sync library, reads the spoke port from the
 * library's config file and enables connection types, and command-line options are copied into its
 * static properties. SetLanguageDictionary changes the current directory to the executable's
 * folder before the singleton is first touched, so the relative schema and XML paths it validates
 * resolve there. User settings are saved on exit.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Security.Principal;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Threading;
using System.Windows.Controls.Primitives;
using System.IO;

using Catel;
using Catel.Data;
using Catel.IoC;
using Catel.MVVM;
using Catel.Collections;
using Catel.MVVM.Views;
using Catel.Windows;

using TraceTool;

namespace RalleVan
{
	public partial class App : Application
    {
        /// <summary>
        /// Name of the mutex, under the Global\ prefix, that OnStartup uses to detect a running
        /// instance; changing it means an instance running under the old name is no longer
        /// detected.
        /// </summary>
        private static string appGuid = "0D6781DD-FD11-4F94-BE77-AD48AD4DFDAC";

        /// <summary>
        /// Keeps all connection and session state in static fields; the lone instance exists only
        /// so the private constructor runs once. Because the explicit static constructor removes
        /// beforefieldinit, the type initializer runs on first access to any static member, even a
        /// setter such as Username. That access creates the instance and runs its resets first, so
        /// a value set through a property is never overwritten by them.
        /// </summary>
        public sealed class Singleton
        {
            /// <summary>
            /// Lifecycle values stored through ConnectState; the constructor starts it at
            /// Disconnected.
            /// </summary>
            public enum ConnectionStates { Disconnected, Connecting, Authenticating, Failed, Connected};

            private static readonly Singleton instance = new Singleton();

            /// <summary>
            /// Stays null if creating it throws; the config and connection-manager steps that use
            /// it then fail and fall into their catch blocks.
            /// </summary>
            private static DalviFen.UltrasyncLib _ultrasynclib;
            /// <summary>
            /// Obtained from the library after Init; stays null if Init, GetCM or library creation
            /// fails.
            /// </summary>
            private static DalviFen.ElretraCM _cm;
            /// <summary>
            /// Set true only when enabling the STC connection type succeeds; the public setter can
            /// override it.
            /// </summary>
            private static bool _STCAvailable;
            private static string _RemotePicturesRoot;
            private static string _RemoteVideoRoot;
            private static string _RemoteMusicRoot;
            private static string _RemoteDocumentsRoot;
            private static string _RemoteDesktopRoot;
            private static int _AuthenticationTries;
            private static string _SerialNumber;
            private static bool _STCOnly;
            private static bool _NoSSL;
            private static string _Username;
            private static string _Password;
            private static string _Device;
            private static bool _Connect;
            private static bool _Run;
            private static bool _SysTrayOnly;
            private static string _STCsessionguid;
            private static bool _STCclient;

            /// <summary>
            /// Nothing in this class changes these after the constructor; they change only through
            /// their setters.
            /// </summary>
            private static DalviFen.ConnectProgress _ConnectProgress;
            private static ConnectionStates _ConnectState;
            /// <summary>
            /// Taken from the Config/Net/SpokePort attribute, or 8216 when the attribute is missing
            /// or unreadable.
            /// </summary>
            private static UInt16 _cmPort;


            /// <summary>
            /// SetErrorMode sets the process error mode and returns the previous one.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("kernel32.dll")]
            public static extern uint SetErrorMode(uint uMode);
     
            [System.Runtime.InteropServices.DllImport("kernel32.dll")]
            public static extern uint GetErrorMode();
         

            /// <summary>
            /// Explicit static constructor to tell C# compiler
            /// not to mark type as beforefieldinit
            /// </summary>
            static Singleton(){}

            private Singleton()
            {
                try
                {
                    // The inner call sets the mode to 1 (SEM_FAILCRITICALERRORS) and returns the
                    // old mode. The outer call then restores the old flags with 1 added, so an old
                    // mode of 2 ends as 3. This happens before the library object is created.
                    SetErrorMode(SetErrorMode(1U) | 1U);
                    _ultrasynclib = new DalviFen.UltrasyncLib();
                }

                catch (Exception x)
                {
                    TTrace.Error.Send("Exception enabling ultrasync", x.Message);
                }

                // Determine our CM port based on the presence of config.xml elements, otherwise init to the default port.
                try
                {
                    // Defaults are set before the config file is touched, so they stay in place
                    // when reading it throws. NoSSL starts from the saved user setting, and
                    // --nossl can only turn it on.
                    _STCAvailable = false;
                    _STCOnly = false;
                    _NoSSL = RalleVan.Properties.Settings.Default.NoSSL;
                    _Username = "";
                    _Password = "";
                    _Device = "";
                    _Connect = false;
                    _Run = false;
                    _SysTrayOnly = false;
                    _STCsessionguid = "";
                    _STCclient = false;

                    _ConnectProgress = DalviFen.ConnectProgress.cpNone;
                    _ConnectState = ConnectionStates.Disconnected;

                    _RemotePicturesRoot = "";
                    _RemoteVideoRoot = "";
                    _RemoteMusicRoot = "";
                    _RemoteDocumentsRoot = "";
                    _RemoteDesktopRoot = "";
                    _AuthenticationTries = 0;
                    _SerialNumber = "";

                    // Throws NullReferenceException when the library failed to construct; the
                    // outer catch then sets the default port.
                    string configFile = _ultrasynclib.GetConfigFilePath();
                    TTrace.Debug.Send("Config file:", configFile);

                    // Validation only traces its outcome: the result is ignored and the file is
                    // loaded below either way. A missing Config.xsd throws from the constructor,
                    // which skips both Validate calls.
                    ValidateXml v = null;
                    try
                    {
                        v = new ValidateXml("Config.xsd");
                        v.Validate(configFile);
                        v.Validate("BadConfig.xml");
                    }
                    
                    catch (Exception e)
                    {
                        TTrace.Error.Send("Failed to validate the config file: {0}", e.Message);
                    }

                    // A missing or malformed file lands in the outer catch and gives port 8216. So
                    // does a missing Config root, because root.Element on null throws.
                    XDocument configXML = XDocument.Load(configFile);
                    XElement root = configXML.Element("Config");
                    XElement net = root.Element("Net");
                    if (net != null)
                    {
                        XAttribute sport = net.Attribute("SpokePort");
                        if (sport != null)
                        {
                            // Non-numeric text or a value above 65535 throws here and goes to the
                            // outer catch, giving 8216.
                            _cmPort = Convert.ToUInt16(sport.Value);
                            TTrace.Debug.Send("Port was:", _cmPort.ToString());

                            Console.WriteLine(configXML);
                        }
                    }
                    
                    try
                    {
                        // Reads the same attribute again and maps any failure to 8216. A missing
                        // Net element or SpokePort attribute gives NullReferenceException; bad
                        // text gives FormatException or OverflowException. Example:
                        // SpokePort="9000" gives 9000, and no Net element gives 8216.
                        _cmPort = Convert.ToUInt16(configXML.Element("Config").Element("Net").Attribute("SpokePort").Value);
                    }
                    catch (Exception)
                    {
                        _cmPort = 8216;
                    }

                    TTrace.Debug.Send("Port is now:", _cmPort.ToString());
                }
                catch (Exception x)
                {
                    TTrace.Error.Send("Invalid config file; exception reading file:", x.Message); 
                    _cmPort = 8216;
                }

                try
                {
                    // Init must come before GetCM. If TCP cannot be enabled, the STC attempt is
                    // skipped and STCAvailable stays false.
                    _ultrasynclib.Init(DalviFen.Capabilities.NoCapabilities);
                    _cm = _ultrasynclib.GetCM();
                    _cm.EnableConnectionType(DalviFen.ConnectionType.TCPConnectionType);

                    try
                    {
                        // STC is optional: its failure is traced at debug level only and leaves
                        // STCAvailable false.
                        _cm.EnableConnectionType(DalviFen.ConnectionType.IntelSTCConnectionType);
                        _STCAvailable = true;
                    }

                    catch (Exception x)
                    {
                        TTrace.Debug.Send(String.Format("Exception enabling IntelSTC: {0}", x.Message));
                    }
                }

                catch (Exception x)
                {
                    TTrace.Error.Send("Exception enabling connection manager", x.Message);
                }

                try
                {
                    TTrace.Debug.Send("Checking default paths");
                    // SpecialFolderOption.Create creates each folder if it is absent; the paths
                    // are only traced, not stored.
                    TTrace.Debug.Send(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.Create));
                    TTrace.Debug.Send(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic, Environment.SpecialFolderOption.Create));
                    TTrace.Debug.Send(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos, Environment.SpecialFolderOption.Create));
                    TTrace.Debug.Send(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create));
                }

                catch (Exception x)
                {
                    TTrace.Error.Send("Exception creating default folders", x.Message);
                }
            }

            /// <summary>
            /// Reading this forces the constructor to run, which is why OnStartup touches it before
            /// parsing arguments.
            /// </summary>
            public static Singleton Instance
            {
                get
                {
                    return instance;
                }
            }

            public static DalviFen.UltrasyncLib Ultrasynclib
            {
                get { return _ultrasynclib; }
            }

            public static DalviFen.ElretraCM Cm
            {
                get { return _cm; }
            }

            public static UInt16 CmPort
            {
                get { return _cmPort; }
            }

            public static bool STCAvailable
            {
                get { return _STCAvailable; }
                set { _STCAvailable = value; }
            }

            public static bool STCOnly
            {
                get { return _STCOnly; }
                set { _STCOnly = value; }
            }

            public static bool NoSSL
            {
                get { return _NoSSL; }
                set { _NoSSL = value; }
            }

            /// <summary>
            /// Empty string means the option was not given on the command line.
            /// </summary>
            public static string Username
            {
                get { return _Username; }
                set { _Username = value; }
            }

            public static string Password
            {
                get { return _Password; }
                set { _Password = value; }
            }

            public static string Device
            {
                get { return _Device; }
                set { _Device = value; }
            }

            public static bool Connect
            {
                get { return _Connect; }
                set { _Connect = value; }
            }

            public static bool Run
            {
                get { return _Run; }
                set { _Run = value; }
            }

            public static bool SysTrayOnly
            {
                get { return _SysTrayOnly; }
                set { _SysTrayOnly = value; }
            }
            /// <summary>
            /// Set from --sessionguid; empty when absent.
            /// </summary>
            public static string STCsessionguid
            {
                get { return _STCsessionguid; }
                set { _STCsessionguid = value; }
            }
            public static bool STCclient
            {
                get { return _STCclient; }
                set { _STCclient = value; }
            }

            public static DalviFen.ConnectProgress ConnectProgress
            {
                get { return _ConnectProgress; }
                set { _ConnectProgress = value; }
            }

            public static ConnectionStates ConnectState
            {
                get { return _ConnectState; }
                set { _ConnectState = value; }
            }

            public static string RemotePicturesRoot 
            {
                get { return _RemotePicturesRoot; }
                set { _RemotePicturesRoot = value; }
            }

            public static string RemoteVideoRoot
            {
                get { return _RemoteVideoRoot; }
                set { _RemoteVideoRoot = value; }
            }

            public static string RemoteMusicRoot
            {
                get { return _RemoteMusicRoot; }
                set { _RemoteMusicRoot = value; }
            }

            public static string RemoteDocumentsRoot
            {
                get { return _RemoteDocumentsRoot; }
                set { _RemoteDocumentsRoot = value; }
            }

            public static string RemoteDesktopRoot
            {
                get { return _RemoteDesktopRoot; }
                set { _RemoteDesktopRoot = value; }
            }

            public static int AuthenticationTries
            {
                get { return _AuthenticationTries; }
                set { _AuthenticationTries = value; }
            }

            public static string SerialNumber
            {
                get { return _SerialNumber; }
                set { _SerialNumber = value; }
            }
        }
       

        // Validates xml files against one or more schemas.
        private class ValidateXml
	    {
            /// <summary>
            /// Holds the one schema given to the constructor; every Validate call checks against
            /// it.
            /// </summary>
            private XmlSchemaSet schemaSet;
            /// <summary>
            /// Name used in messages. It is assigned only after the reader is created, so an
            /// exception from creating the reader reports the previous file, or an empty name on
            /// the first call because String.Format prints null as empty.
            /// </summary>
            private string xmlFile;
            /// <summary>
            /// Set by ValidationFailed and never cleared. After one file fails, every later
            /// Validate on the same object also returns true unless reading throws.
            /// </summary>
            private bool bFailed;

            /// <summary>
            /// Sets up the XmlSchemaSet based on the input.
            /// </summary>
            /// <param name="schema">Schema description that'll be the one and only one
            /// applied to the document.</param>
            public ValidateXml(string schema)
            {
                // Create the XmlSchemaSet class.
                schemaSet = new XmlSchemaSet();
                // Add the schema to the collection.
                schemaSet.Add(null, schema);
            }

            /// <summary>
            /// Handles the ValidationEventHandler event.  Marks the validation as failed
            /// and traces the validation message.
            /// </summary>
            /// <param name="sender">The object sending the event.</param>
            /// <param name="args">The validation information associated with the event.</param>
            void ValidationFailed(object sender, ValidationEventArgs args)
            {
                // With this handler attached, schema violations arrive as events rather than
                // exceptions, so reading continues and every error in the file is traced.
                bFailed = true;
                TTrace.Error.Send(String.Format("Validation of {0} failed: {1}", xmlFile, args.Message));
            }

            /// <summary>
            /// Returns true when at least one schema error was reported and false when none was. It
            /// also returns false when reading throws, as for a missing or malformed file, which is
            /// traced instead.
            /// </summary>
            public bool Validate(string file)
            {
                XmlTextReader tr = null;
                XmlReader reader = null;
                
                try
                {
                    // Set the validation settings.
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.Schemas.Add(schemaSet);
                    settings.ValidationEventHandler += new ValidationEventHandler(ValidationFailed);
                    // Without ValidationType.Schema the reader would only check well-formedness
                    // and never raise the handler.
                    settings.ValidationType = ValidationType.Schema;
                    // Create the XmlReader object.
                    tr = new XmlTextReader(file);
                    reader = XmlReader.Create(file, settings);
                    xmlFile = file;
                    // Parse the file.
                    while (reader.Read()) ;
                    return(bFailed);
                }

                catch (Exception x)
                {
                    string s = String.Format("Unexpected exception validating {0}: {1}", xmlFile, x.Message);
                    TTrace.Error.Send(s);
                }

                finally
                {
                    // Closing in finally releases the file handles on both the return and the
                    // exception path.
                    if (reader != null)
                        reader.Close();
                    if (tr != null)
                        tr.Close();
                }

                // Reached only after an exception was caught.
                return false;
            }
        };  

        protected override void OnStartup(StartupEventArgs e)
        {
            bool createdNew;
            // With initiallyOwned true, createdNew is true only when no process already had this
            // name. A second launch gets false and exits with code 0 before any localization or
            // singleton work.
            mutex = new Mutex(true, @"Global\" + appGuid, out createdNew);

            if (createdNew)
            {
                // Only the handle matters, not ownership: the static field keeps the named object
                // alive while this process runs, and that is what later launches detect.
                mutex.ReleaseMutex();
            }
            else
            {
                System.Environment.Exit(0);
            }

            StyleHelper.CreateStyleForwardersForDefaultStyles();

			// The default value can be overwritten per window by specifying
			// the skipSearchingForInfoBarMessageControl parameter in the constructor
			// of the window
			Catel.Windows.Controls.UserControl.DefaultSkipSearchingForInfoBarMessageControlValue = true;

            // Catel models skip validation while this flag is set.
            ModelBase.SuspendValidationForAllModels = true;

            TTrace.Debug.Send("******* Starting Elretra Sync **********");

            // Must run before the singleton is first touched, since it sets the current directory
            // against which Config.xsd and BadConfig.xml are resolved.
            SetLanguageDictionary();

            // initalize instance of our main interfaces
            App.Singleton i = App.Singleton.Instance;

            // args[0] is the executable path. Options match case-sensitively, so --Run and
            // --Systray need their capitals. Value options advance inx to consume the next
            // argument, and the later checks in the same pass then test that value: "--username
            // --nossl" sets Username to "--nossl" and also sets NoSSL.
            string[] args = Environment.GetCommandLineArgs();

            for (int inx = 0; inx < args.Length; inx++)
            {
                TTrace.Debug.Send(String.Format("Command Line:  Index: {0}", args[inx])); 
                try
                {
                    if (args[inx] == "--username")
                    {
                        inx++;
                        // When the option is the last argument, inx equals args.Length, so the
                        // next comparison throws IndexOutOfRangeException. The catch below logs it
                        // and the loop ends.
                        if (inx < args.Length)
                        {
                            TTrace.Debug.Send(String.Format("    Username: {0}", args[inx]));
                            App.Singleton.Username = args[inx];
                        }
                    }

                    if (args[inx] == "--sessionguid")
                    {
                        inx++;
                        if (inx < args.Length)
                        {
                            TTrace.Debug.Send(String.Format("    Sessionguid: {0}", args[inx]));
                            App.Singleton.STCsessionguid = args[inx];
                        }
                    }

                    if (args[inx] == "--password" || args[inx] == "--p")
                    {
                        inx++;
                        if (inx < args.Length)
                        {
                            // Unlike username and session guid, the password is not traced.
                            App.Singleton.Password = args[inx];
                        }
                    }

                    if (args[inx] == "--device" || args[inx] == "--d")
                    {
                        inx++;
                        if (inx < args.Length)
                        {
                            App.Singleton.Device = args[inx];
                        }
                    }

                    // Flag options can only turn a setting on; nothing here turns one off.
                    if (args[inx] == "--nossl" || args[inx] == "--n")
                    {
                        App.Singleton.NoSSL = true;
                    }

                    if (args[inx] == "--stc" || args[inx] == "--s")
                    {
                        App.Singleton.STCOnly = true;
                    }

                    if (args[inx] == "--connect" || args[inx] == "--c")
                    {
                        App.Singleton.Connect = true;
                    }

                    if (args[inx] == "--Run" || args[inx] == "--r")
                    {
                        App.Singleton.Run = true;
                    }

                    if (args[inx] == "--Systray" || args[inx] == "--t")
                    {
                        App.Singleton.SysTrayOnly = true;
                    }

                    if (args[inx] == "--stc_client" || args[inx] == "--l")
                    {
                        App.Singleton.STCclient = true;
                    }
                }
                catch (Exception x)
                {
                    TTrace.Error.Send("Error processing command Line", x.Message);
                }
            }

            // Called last so handlers of the Startup event find the singleton initialized and
            // filled from the command line.
            base.OnStartup(e);
        }

        public void SetLanguageDictionary()
        {
            // Directory of the executable; making it current lets later relative paths resolve
            // beside it. Only DirectoryNotFoundException is caught, so other failures propagate to
            // OnStartup.
            string path = System.Windows.Forms.Application.StartupPath;

            try
            {
                System.IO.Directory.SetCurrentDirectory(path);
            }
            catch (DirectoryNotFoundException e)
            {
                Console.WriteLine("The specified directory does not exist. {0}", e);
            }

            // x-default for anything languages and cultures not in our Resources directory.
            Localization.LanguageDictionary.RegisterDictionary(System.Globalization.CultureInfo.GetCultureInfo("en-US"), new Localization.XmlLanguageDictionary(path + "\\Resources\\en-US.xml"));
            // Each of the seven cultures reads its strings from Resources\<culture>.xml under the
            // startup path.
            Localization.LanguageDictionary.RegisterDictionary(System.Globalization.CultureInfo.GetCultureInfo("de-DE"), new Localization.XmlLanguageDictionary(path + "\\Resources\\de-DE.xml"));
            Localization.LanguageDictionary.RegisterDictionary(System.Globalization.CultureInfo.GetCultureInfo("es-ES"), new Localization.XmlLanguageDictionary(path + "\\Resources\\es-ES.xml"));
            Localization.LanguageDictionary.RegisterDictionary(System.Globalization.CultureInfo.GetCultureInfo("fr-FR"), new Localization.XmlLanguageDictionary(path + "\\Resources\\fr-FR.xml"));
            Localization.LanguageDictionary.RegisterDictionary(System.Globalization.CultureInfo.GetCultureInfo("it-IT"), new Localization.XmlLanguageDictionary(path + "\\Resources\\it-IT.xml"));
            Localization.LanguageDictionary.RegisterDictionary(System.Globalization.CultureInfo.GetCultureInfo("ja-JP"), new Localization.XmlLanguageDictionary(path + "\\Resources\\ja-JP.xml"));
            Localization.LanguageDictionary.RegisterDictionary(System.Globalization.CultureInfo.GetCultureInfo("zh-CN"), new Localization.XmlLanguageDictionary(path + "\\Resources\\zh-CN.xml"));

            // Compared as a two-letter code, so a stored value such as "de-DE" matches no case and
            // gives en-US.
            string lang = RalleVan.Properties.Settings.Default.Language;

            if (lang == null || lang == "")
            {
                // Falls back to the OS culture's language: fr-CA yields "fr" and so fr-FR, while
                // pt-BR yields "pt" and so en-US.
                lang = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            }

            // Every switch branch overwrites this value, including default.
            Localization.LanguageContext.Instance.Culture = System.Globalization.CultureInfo.CurrentCulture;

            TTrace.Debug.Send("Setting Current Culture", lang);

            // Maps a two-letter code to the registered culture; any unlisted code gets en-US.
            switch (lang)
            {
                case "it":
                    Localization.LanguageContext.Instance.Culture = System.Globalization.CultureInfo.GetCultureInfo("it-IT");
                    break;
                case "de":
                    Localization.LanguageContext.Instance.Culture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
                    break;
                case "fr":
                    Localization.LanguageContext.Instance.Culture = System.Globalization.CultureInfo.GetCultureInfo("fr-FR");
                    break;
                case "es":
                    Localization.LanguageContext.Instance.Culture = System.Globalization.CultureInfo.GetCultureInfo("es-ES");
                    break;
                case "ja":
                    Localization.LanguageContext.Instance.Culture = System.Globalization.CultureInfo.GetCultureInfo("ja-JP");
                    break;
                case "zh":
                    Localization.LanguageContext.Instance.Culture = System.Globalization.CultureInfo.GetCultureInfo("zh-CN");
                    break;
                default:
                    Localization.LanguageContext.Instance.Culture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
                    break;
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Persists user settings. Singleton values such as NoSSL are not copied back into
            // Settings, so a --nossl option is not saved.
            RalleVan.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Static so the handle stays open until the process ends and later launches keep seeing
        /// the name as taken.
        /// </summary>
        private static Mutex mutex;
    }
}
