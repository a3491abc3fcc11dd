/*
 * Backs a device credential prompt. It exposes user name, password, device name, prompt text, text
 * colour and a remember flag, most of them mapped onto an AuthenticateModel, and offers OK and
 * remember commands. The model-taking constructor picks the prompt text and colour from the global
 * authentication try count. It also tries to reload stored credentials from a per-device file next
 * to the library's config file. OnDoRememberExecute rewrites or removes that file, and OK runs it
 * before announcing completion through the Catel message mediator.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;

using Catel.Data;
using Catel.MVVM;
using RalleVan.Common;
using RalleVan.Models;
using RalleVan.Localization;

using TraceTool;

namespace RalleVan.ViewModels
{
    public class AuthenticateViewModel : ViewModelBase
    {
        #region Constructors

        /// <summary>
        /// This constructor only wires the commands. It assigns no model and loads no stored
        /// credentials.
        /// </summary>
        public AuthenticateViewModel() : base(true, false, false) {

            // Command itself
            this.DoOK = new Command(OnDoOKExecute);
            this.DoRemember = new Command(OnDoRememberExecute);
        }

        public AuthenticateViewModel(AuthenticateModel am) : base(true, false, false)
        {
            // Command itself
            this.DoOK = new Command(OnDoOKExecute);
            this.DoRemember = new Command(OnDoRememberExecute);

            // Username, DeviceName and the other properties are mapped to this model through
            // ViewModelToModel, so the model is assigned before DeviceName is read below.
            this.AuthenticateModel = am;

            // A zero try count selects black text and translation key 76; any other count selects
            // red text and key 100. The device name fills the format placeholder, and the
            // DeviceName setter repeats the same choice.
            if (App.Singleton.AuthenticationTries == 0) {
                ForegroundColor = "Black";
                this.EnterMsg = string.Format(global::RalleVan.Localization.LanguageDictionary.Current.Translate<string>("76", "Text"), DeviceName);
            } else {
                ForegroundColor = "Red";
                this.EnterMsg = string.Format(global::RalleVan.Localization.LanguageDictionary.Current.Translate<string>("100", "Text"), DeviceName);
            }

            // Let's see if we remember the credentials from last time
            try {
                // The credential file sits in a hub folder beside the config file: for device
                // Dev1, a config path of a/b/sync.cfg becomes a/b/hub/Dev1.bin. A path with no
                // slash makes Substring throw, and the catch below logs that.
                String configPath = App.Singleton.Ultrasynclib.GetConfigFilePath();
                if (!String.IsNullOrEmpty(configPath))
                {
                    configPath = configPath.Substring(0, configPath.LastIndexOf("/"));
                    configPath = configPath + "/hub/" + DeviceName + ".bin";
                    if (System.IO.File.Exists(configPath) == true)
                    {
                        using (System.IO.StreamReader file = new System.IO.StreamReader(configPath))
                        {
                            // The first line is a format marker. "0" means the user name and
                            // password lines are plain text; any other value means both were
                            // encrypted with SimpleAES. OnDoRememberExecute only ever writes "1".
                            String result = file.ReadLine();
                            if (result == "0")
                            {
                                Username = file.ReadLine();
                                Password = file.ReadLine();
                            }
                            else
                            {
                                SimpleAES decrypt = new SimpleAES();
                                Username = decrypt.DecryptString(file.ReadLine());
                                Password = decrypt.DecryptString(file.ReadLine());
                            }
                        }
                        // Finding and reading the file turns Remember on and returns early, which
                        // skips the reset to false below.
                        Remember = true;
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // Any read or decrypt failure is logged and swallowed, so construction still
                // completes and falls through to Remember = false.
                TTrace.Error.Send("Failed to read credentials {0}", e.Message);
            }
            Remember = false;
        }


        public AuthenticateViewModel(string deviceName) : base(true, false, false)
        {
        }
        
        #endregion

        /// <summary>
        /// Gets the title of the view model.
        /// </summary>
        /// <value>The title.</value>
        public override string Title { get { return "View model title"; } }
        
        #region Models

        /// <summary>
        /// Marked as the model so Catel can map the ViewModelToModel properties below onto it. The
        /// setter is private, so only the constructor supplies the model.
        /// </summary>
        [Model]
        public AuthenticateModel AuthenticateModel
        {
            get { return GetValue<AuthenticateModel>(AuthenticateModelProperty); }
            private set { SetValue(AuthenticateModelProperty, value); }
        }
        public static readonly PropertyData AuthenticateModelProperty = RegisterProperty("AuthenticateModel", typeof(AuthenticateModel));

        #endregion
        #region Properties

        [ViewModelToModel("AuthenticateModel")]
        public string Username
        {
            get { return GetValue<string>(UsernameProperty); }
            set { SetValue(UsernameProperty, value); }
        }
        public static readonly PropertyData UsernameProperty = RegisterProperty("Username", typeof(string));

        [ViewModelToModel("AuthenticateModel")]
        public string Password
        {
            get { return GetValue<string>(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }
        public static readonly PropertyData PasswordProperty = RegisterProperty("Password", typeof(string));

        [ViewModelToModel("AuthenticateModel")]
        public string DeviceName {
            get { return GetValue<string>(DeviceNameProperty); }
            set { 
                SetValue(DeviceNameProperty, value);

                // Setting the device name refreshes the prompt text and colour by the same
                // try-count rule as the constructor, so a name assigned later still appears in the
                // message.
                if (App.Singleton.AuthenticationTries == 0)
                {
                    ForegroundColor = "Black";
                    this.EnterMsg = string.Format(global::RalleVan.Localization.LanguageDictionary.Current.Translate<string>("76", "Text"), DeviceName);
                }
                else
                {
                    ForegroundColor = "Red";
                    this.EnterMsg = string.Format(global::RalleVan.Localization.LanguageDictionary.Current.Translate<string>("100", "Text"), DeviceName);
                }
            }
        }
        public static readonly PropertyData DeviceNameProperty = RegisterProperty("DeviceName", typeof(string));

        [ViewModelToModel("AuthenticateModel")]
        public string EnterMsg {
            get { return GetValue<string>(EnterMsgProperty); }
            set { SetValue(EnterMsgProperty, value); }
        }
        public static readonly PropertyData EnterMsgProperty = RegisterProperty("EnterMsg", typeof(string));

        [ViewModelToModel("AuthenticateModel")]
        public bool Remember {
            get { return GetValue<bool>(RememberProperty); }
            set { SetValue(RememberProperty, value); }
        }
        public static readonly PropertyData RememberProperty = RegisterProperty("Remember", typeof(bool));

        /// <summary>
        /// ForegroundColor is not mapped to the model; it only drives the prompt colour and
        /// defaults to Black.
        /// </summary>
        public string ForegroundColor
        {
            get { return GetValue<string>(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }
        public static readonly PropertyData ForegroundColorProperty = RegisterProperty("ForegroundColor", typeof(string), "Black");
        #endregion

        #region Commands
        /// <summary>
        /// Gets the DoOK command
        /// </summary>
        public Command DoOK { get; private set; }

        /// <summary>
        /// Method to invoke when the DoOK command is executed.
        /// </summary>
        private void OnDoOKExecute()
        {
            // Credentials are saved or removed before the completion message is sent.
            OnDoRememberExecute();
            var mediator = this.GetService<Catel.Messaging.IMessageMediator>();
            // Sends the value 0 tagged AuthenticationComplete, and only recipients registered for
            // that tag receive it.
            mediator.SendMessage<Int32>(0, "AuthenticationComplete");
        }

        /// <summary>
        /// Gets the DoRemember command
        /// </summary>
        public Command DoRemember { get; private set; }

        /// <summary>
        /// Method to invoke when the DoRemember command is executed.
        /// </summary>
        private void OnDoRememberExecute()
        {
            // Builds the same per-device path as the constructor and deletes any existing file. It
            // writes a new file only when Remember is set, so running this with Remember cleared
            // removes the stored credentials.
            try
            {
                String configPath = App.Singleton.Ultrasynclib.GetConfigFilePath();
                if (!String.IsNullOrEmpty(configPath))
                {
                    configPath = configPath.Substring(0, configPath.LastIndexOf("/"));
                    configPath = configPath + "/hub/" + DeviceName + ".bin";
                    if (System.IO.File.Exists(configPath) == true)
                    {
                        System.IO.File.Delete(configPath);
                    }
                    if (Remember == true)
                    {
                        using (System.IO.StreamWriter file = new System.IO.StreamWriter(configPath))
                        {
                            SimpleAES encrypt = new SimpleAES();
                            // Writing "1" as the marker makes the constructor take the decrypt
                            // branch when it reads the file back. The next two lines must stay in
                            // user-name-then-password order to match that reader.
                            file.WriteLine("1");
                            file.WriteLine(encrypt.EncryptToString(Username));
                            file.WriteLine(encrypt.EncryptToString(Password));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures such as a missing hub folder or an unwritable file are logged and
                // swallowed, so this command does not throw to its caller.
                TTrace.Error.Send("Failed to save credentials {0}", e.Message);
            }
        }
        #endregion 
    }
}
