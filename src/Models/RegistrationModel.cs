/*
 * Holds registration form data: names, email, serial number, remaining days, a message, a cancel
 * flag and a button label, all as Catel properties with change notification. The public
 * constructor replaces the ButtonString default with a translated string from
 * LanguageDictionary.Current, so the button label follows the current language instead of the
 * registered fallback.
 */
using System;
using System.Runtime.Serialization;
using Catel.Data;
using RalleVan.Localization;

namespace RalleVan.Models
{
    [Serializable]
    public class RegistrationModel : ModelBase
    {
        public RegistrationModel()
        {
            // Overwrites the registered default for newly built instances; the serialization
            // constructor does not run this line, so a deserialized instance keeps whatever label
            // it restored.
            ButtonString = LanguageDictionary.Current.Translate<string>("128","Text");
        }

        protected RegistrationModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #region Property

        /// <summary>
        /// Name, email and serial number have no defaults and read as null until set.
        /// </summary>
        public static readonly PropertyData FirstNameProperty = RegisterProperty("FirstName", typeof(string));

        public string FirstName
        {
            get { return GetValue<string>(FirstNameProperty); }
            set { SetValue(FirstNameProperty, value); }
        }

        public static readonly PropertyData LastNameProperty = RegisterProperty("LastName", typeof(string));

        public string LastName
        {
            get { return GetValue<string>(LastNameProperty); }
            set { SetValue(LastNameProperty, value); }
        }

        public static readonly PropertyData EmailProperty = RegisterProperty("Email", typeof(string));

        public string Email
        {
            get { return GetValue<string>(EmailProperty); }
            set { SetValue(EmailProperty, value); }
        }

        public static readonly PropertyData SerialNumberProperty = RegisterProperty("SerialNumber", typeof(string));

        public string SerialNumber
        {
            get { return GetValue<string>(SerialNumberProperty); }
            set { SetValue(SerialNumberProperty, value); }
        }

        /// <summary>
        /// DaysLeft starts at 30 when nothing sets it.
        /// </summary>
        public static readonly PropertyData DaysLeftProperty = RegisterProperty<int>("DaysLeft", typeof(int), 30);

        public int DaysLeft
        {
            get { return GetValue<int>(DaysLeftProperty); }
            set { SetValue(DaysLeftProperty, value); }
        }

        public static readonly PropertyData EnterMsgProperty = RegisterProperty("EnterMsg", typeof(string));

        public string EnterMsg
        {
            get { return GetValue<string>(EnterMsgProperty); }
            set { SetValue(EnterMsgProperty, value); }
        }

        /// <summary>
        /// Cancelled starts false until a caller sets it.
        /// </summary>
        public static readonly PropertyData CancelledProperty = RegisterProperty<bool>("Cancelled", typeof(bool), false);

        public bool Cancelled
        {
            get { return GetValue<bool>(CancelledProperty); }
            set { SetValue(CancelledProperty, value); }
        }

        /// <summary>
        /// Fallback label; the public constructor replaces it with the translated text at once.
        /// </summary>
        public static readonly PropertyData ButtonStringProperty = RegisterProperty<string>("ButtonString", typeof(string), "Register");

        public string ButtonString
        {
            get { return GetValue<string>(ButtonStringProperty); }
            set { SetValue(ButtonStringProperty, value); }
        }

        #endregion
    }
}
