/*
 * Edits the single username and password held by the user list of App.Singleton.Ultrasynclib and
 * reports completion with the "SettingsComplete" message tag. DoOK clears the stored user when all
 * three fields are empty. Otherwise it validates the fields in order and replaces the stored user.
 * A failed check turns ForegroundColor red, puts a translated text into ErrorMsg and keeps the
 * dialog open. DoCancel sends the same tag without touching the user list, and exceptions in
 * either command go to the TTrace error channel rather than being thrown.
 */
using Catel.Data;
using Catel.MVVM;
using Catel.Messaging;
using System;
using RalleVan.Models;
using RalleVan.Localization;
using DalviFen;
using TraceTool;

namespace RalleVan.ViewModels
{
	/// <summary>
	/// SecuritySettingsView view model.
	/// </summary>
	public class SecuritySettingsViewModel : ViewModelBase
	{
        #region Constructors
        public SecuritySettingsViewModel()
            : base(true)
        {
            DoOK = new Command(OnDoOKExecute);
            DoCancel = new Command(OnDoCancelExecute);
            // Starts with the same translated text a missing username produces later, so a failed
            // username check changes only the colour.
            ErrorMsg = LanguageDictionary.Current.Translate<string>("83");
	    }
        #endregion

		#region Properties
		
		public override string Title { get { return "View model title"; } }

		/// <summary>
		/// Gets or sets the property value.
		/// </summary>
        [Model]
        public SecuritySettingsModel SecuritySettingsModel
        {
            get { return GetValue<SecuritySettingsModel>(SecuritySettingsModelProperty); }
            private set { SetValue(SecuritySettingsModelProperty, value); }
        }

        public static readonly PropertyData SecuritySettingsModelProperty = RegisterProperty("SecuritySettingsModel", typeof(SecuritySettingsModel));

        [ViewModelToModel(nameof(SecuritySettingsModel))]
		public string Username
		{
			get { return GetValue<string>(UsernameProperty); }
			set { SetValue(UsernameProperty, value); }
		}

		public static readonly PropertyData UsernameProperty = RegisterProperty("Username", typeof(string));
                
        [ViewModelToModel(nameof(SecuritySettingsModel))]
        public string Password
        {
            get { return GetValue<string>(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        public static readonly PropertyData PasswordProperty = RegisterProperty("Password", typeof(string));

        [ViewModelToModel(nameof(SecuritySettingsModel))]
        public string ReEnteredPassword
        {
            get { return GetValue<string>(ReEnteredPasswordProperty); }
            set { SetValue(ReEnteredPasswordProperty, value); }
        }

        public static readonly PropertyData ReEnteredPasswordProperty = RegisterProperty("ReEnteredPassword", typeof(string));

        [ViewModelToModel(nameof(SecuritySettingsModel))]
        public string ErrorMsg
        {
            get { return GetValue<string>(ErrorMsgProperty); }
            set { SetValue(ErrorMsgProperty, value); }
        }

        public static readonly PropertyData ErrorMsgProperty = RegisterProperty("ErrorMsg", typeof(string));

        [ViewModelToModel(nameof(SecuritySettingsModel))]
        public string ForegroundColor
        {
            get { return GetValue<string>(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }

        public static readonly PropertyData ForegroundColorProperty = RegisterProperty("ForegroundColor", typeof(string), () => "Black");
		#endregion
                
        #region Commands
        /// <summary>
        /// Gets the DoOK command.
        /// </summary>
        public Command DoOK { get; private set; }

        /// <summary>
        /// Method to invoke when the DoOK command is executed.
        /// </summary>
        private void OnDoOKExecute()
        {
            try
            {
                userlist l = App.Singleton.Ultrasynclib.GetUserList();
                var mm = GetService<IMessageMediator>();

                // All three fields empty means removing the stored user instead of setting one;
                // this branch runs before the checks, so an empty form never gets an error
                // message.
                if(string.IsNullOrEmpty(Username) && string.IsNullOrEmpty(Password) && string.IsNullOrEmpty(ReEnteredPassword))
                {
                    if (l.numberOfUsers > 0)
                        l.RemoveUser(l.GetUsername(0));

                    mm.SendMessage<int>(0, "SettingsComplete");
                    return;
                }
                if (string.IsNullOrEmpty(Username))
                {
                    ForegroundColor = "Red";
                    ErrorMsg = LanguageDictionary.Current.Translate<string>("83");
                    return;
                }
                // A null password or one shorter than six characters fails: "abc12" has length 5
                // and is rejected, while "abc123" passes this check.
                if ((Password == null) || Password.Length < 6)
                {
                    ForegroundColor = "Red";
                    ErrorMsg = LanguageDictionary.Current.Translate<string>("85");
                    return;
                }
                // Compared only after the length check, so a short password reports its length,
                // not a mismatch, even when the two entries differ.
                if(Password != ReEnteredPassword)
                {
                    ForegroundColor = "Red";
                    ErrorMsg = LanguageDictionary.Current.Translate<string>("84");
                    return;
                }

                // Removes the user at index 0 before adding, so the new pair takes its place
                // rather than becoming a second entry.
                if (l.numberOfUsers > 0)                       // Ultrasynclib only uses a single username/password
                    l.RemoveUser(l.GetUsername(0));
                App.Singleton.Ultrasynclib.GetUserList().AddUser(Username, Password);
                mm.SendMessage<int>(0, "SettingsComplete");
            }
            catch(Exception ex)
            {
                // Any exception, including one from fetching the user list, is logged, and the
                // dialog stays open because no message was sent.
                TTrace.Error.Send(string.Format("Error setting Security Settings: {0}", ex.Message));
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Gets the DoCancel command.
        /// </summary>
        public Command DoCancel { get; private set; }

        /// <summary>
        /// Method to invoke when the Cancel command is executed.
        /// </summary>
        private void OnDoCancelExecute()
        {
            try
            {
                var mm = GetService<IMessageMediator>();
                // Sends the same tag as a successful OK, so the message alone does not tell the
                // receiver whether anything changed.
                mm.SendMessage<int>(0, "SettingsComplete");
            }
            catch (Exception ex)
            {
                TTrace.Error.Send(string.Format("Error setting Security Settings: {0}", ex.Message));
            }
        }
        #endregion
    }
}
