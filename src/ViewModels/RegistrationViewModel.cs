/*
 * Collects a user's name and email for registration and reports the outcome through Catel's
 * message mediator instead of returning a value. A RegistrationModel passed to the constructor
 * backs the mapped properties, so edits in the view land on that model. DoClose validates the
 * fields in a fixed order. On the first failure it turns ForegroundColor red and puts a translated
 * message into EnterMsg, and it sends the "RegistrationComplete" tag only when every check passes.
 * DoCancel sends the same tag with Cancelled set to true, while DoBuy opens a translated address
 * in the shell and sends nothing.
 */
using Catel.Data;
using Catel.MVVM;
using Catel.Messaging;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using RalleVan.Localization;
using RalleVan.Models;

namespace RalleVan.ViewModels
{
	/// <summary>
	/// RegistrationView view model.
	/// </summary>
	public class RegistrationViewModel : ViewModelBase
	{
        #region Constructors
        /// <summary>
        /// Creates the three commands; the model constructor chains here, so both constructors end
        /// up with them.
        /// </summary>
        public RegistrationViewModel()
            : base(true)
        {
            DoClose = new Command(OnDoCloseExecute);
            DoCancel = new Command(OnDoCancelExecute);
            DoBuy = new Command(OnDoBuyExecute);
        }

        /// <summary>
        /// Stores the given model; Catel then copies its values into the properties marked
        /// ViewModelToModel and writes later edits back to it.
        /// </summary>
        public RegistrationViewModel(RegistrationModel rm)
            : this()
        {
            RegistrationModel = rm;
        }
		#endregion

		#region Properties
		
		public override string Title { get { return "Registration View Model"; } }

		/// <summary>
		/// Gets or sets the property value.
		/// </summary>
        [Model]
        public RegistrationModel RegistrationModel
        {
            get { return GetValue<RegistrationModel>(RegistrationModelProperty); }
            private set { SetValue(RegistrationModelProperty, value); }
        }

        public static readonly PropertyData RegistrationModelProperty = RegisterProperty("RegistrationModel", typeof(RegistrationModel));

        /// <summary>
        /// Mapped by name to the model's FirstName; every other property with this attribute
        /// follows the same rule.
        /// </summary>
        [ViewModelToModel(nameof(RegistrationModel))]
		public string FirstName
		{
			get { return GetValue<string>(FirstNameProperty); }
			set { SetValue(FirstNameProperty, value); }
		}

		public static readonly PropertyData FirstNameProperty = RegisterProperty("FirstName", typeof(string));

        [ViewModelToModel(nameof(RegistrationModel))]
        public string LastName
        {
            get { return GetValue<string>(LastNameProperty); }
            set { SetValue(LastNameProperty, value); }
        }

        public static readonly PropertyData LastNameProperty = RegisterProperty("LastName", typeof(string));

        [ViewModelToModel(nameof(RegistrationModel))]
        public string Email
        {
            get { return GetValue<string>(EmailProperty); }
            set { SetValue(EmailProperty, value); }
        }

        public static readonly PropertyData EmailProperty = RegisterProperty("Email", typeof(string));

        [ViewModelToModel(nameof(RegistrationModel))]
        public string SerialNumber
        {
            get { return GetValue<string>(SerialNumberProperty); }
            set { SetValue(SerialNumberProperty, value); }
        }

        public static readonly PropertyData SerialNumberProperty = RegisterProperty("SerialNumber", typeof(string));

        [ViewModelToModel(nameof(RegistrationModel))]
        public int DaysLeft
        {
            get { return GetValue<int>(DaysLeftProperty); }
            set { SetValue(DaysLeftProperty, value); }
        }

        public static readonly PropertyData DaysLeftProperty = RegisterProperty("DaysLeft", typeof(int));

        [ViewModelToModel(nameof(RegistrationModel))]
        public string EnterMsg
        {
            get { return GetValue<string>(EnterMsgProperty); }
            set { SetValue(EnterMsgProperty, value); }
        }

        public static readonly PropertyData EnterMsgProperty = RegisterProperty("EnterMsg", typeof(string));

        [ViewModelToModel(nameof(RegistrationModel))]
        public bool Cancelled
        {
            get { return GetValue<bool>(CancelledProperty); }
            set { SetValue(CancelledProperty, value); }
        }

        public static readonly PropertyData CancelledProperty = RegisterProperty("Cancelled", typeof(bool));

        [ViewModelToModel(nameof(RegistrationModel))]
        public string ButtonString
        {
            get { return GetValue<string>(ButtonStringProperty); }
            set { SetValue(ButtonStringProperty, value); }
        }

        public static readonly PropertyData ButtonStringProperty = RegisterProperty("ButtonString", typeof(string));

        /// <summary>
        /// Not mapped to the model, so the colour stays view-only; it starts as "Black" from the
        /// registered default and turns "Red" when a check fails.
        /// </summary>
        public string ForegroundColor
        {
            get { return GetValue<string>(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }

        public static readonly PropertyData ForegroundColorProperty = RegisterProperty("ForegroundColor", typeof(string), () => "Black");

        #endregion

        #region Commands
        /// <summary>
        /// Gets the DoClose command.
        /// </summary>
        public Command DoClose { get; private set; }

        /// <summary>
        /// Method to invoke when the Close command is executed.
        /// </summary>
        private void OnDoCloseExecute()
        {
            // Written before validation so the model reads false whenever this path runs, which
            // tells it apart from DoCancel, which sends the same tag with Cancelled true.
            Cancelled = false;
            // Checks run in the order first name, last name, empty email, email format; the first
            // that fails sets the message and returns, so only one message shows at a time.
            if(string.IsNullOrEmpty(FirstName))
            {
                ForegroundColor = "Red";
                EnterMsg = LanguageDictionary.Current.Translate<string>("129");
                return;
            }
            if(string.IsNullOrEmpty(LastName))
            {
                ForegroundColor = "Red";
                EnterMsg = LanguageDictionary.Current.Translate<string>("130");
                return;
            }
            if(string.IsNullOrEmpty(Email))
            {
                ForegroundColor = "Red";
                EnterMsg = LanguageDictionary.Current.Translate<string>("131");
                return;
            }
            // A non-empty but malformed address gets the same translated text as an empty one.
            if(!IsValidEmail(Email))
            {
                ForegroundColor = "Red";
                EnterMsg = LanguageDictionary.Current.Translate<string>("131");
                return;
            }
            // The payload 0 carries nothing; receivers registered for the "RegistrationComplete"
            // tag react to the tag alone.
            var mm = GetService<IMessageMediator>();
            mm.SendMessage<int>(0, "RegistrationComplete");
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
            // Sets the flag on the model before the shared tag goes out, so a receiver reading
            // Cancelled can tell this from a successful DoClose.
            Cancelled = true;
            var mm = GetService<IMessageMediator>();
            mm.SendMessage<int>(0, "RegistrationComplete");
        }
        #endregion

        #region Commands
        /// <summary>
        /// Gets the DoBuy command.
        /// </summary>
        public Command DoBuy { get; private set; }

        /// <summary>
        /// Method to invoke when the Buy command is executed.
        /// </summary>
        private void OnDoBuyExecute()
        {
            // Buying does not close the dialog: no message is sent and Cancelled is only cleared.
            Cancelled = false;
            // The address comes from the translation table, so each language can point somewhere
            // different.
            string url = LanguageDictionary.Current.Translate<string>("127");
            try
            {
                // UseShellExecute lets the shell hand the address to whatever program is
                // registered for it; a Win32Exception when none is found is swallowed and the
                // dialog stays as it was.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // No program is registered to open the address.
            }
        }
        #endregion

        /// <summary>
        /// Set by DomainMapper during the regex replacement, because the match callback can only
        /// return a string; IsValidEmail reads it right after the replacement.
        /// </summary>
        private bool _invalid;

        public bool IsValidEmail(string strIn)
        {
            // Cleared at the start of every call so a failure left by an earlier address cannot
            // reject this one.
            _invalid = false;
            if (string.IsNullOrEmpty(strIn))
                return false;

            // Use IdnMapping class to convert Unicode domain names.
            strIn = Regex.Replace(strIn, @"(@)(.+)$", this.DomainMapper);
            if (_invalid)
                return false;

            // Return true if strIn is in valid e-mail format.
            return Regex.IsMatch(strIn, @"^(?(\"")(\""[^\""]+?\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$",
                   RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Regex callback: group 1 is the '@' and group 2 everything after it; it returns them
        /// joined, with the second part in ASCII form when conversion succeeds.
        /// </summary>
        private string DomainMapper(Match match)
        {
            // IdnMapping class with default property values.
            IdnMapping idn = new IdnMapping();

            string domainName = match.Groups[2].Value;
            try
            {
                domainName = idn.GetAscii(domainName);
            }
            catch (ArgumentException)
            {
                // The domain is left unconverted, and the flag makes IsValidEmail return false.
                _invalid = true;
            }
            return match.Groups[1].Value + domainName;
        }
    }
}
