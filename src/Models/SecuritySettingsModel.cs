/*
 * Holds credential entry state, a username, a password typed twice, an error message and a text
 * colour name, as Catel properties that notify bound views when changed. The class itself compares
 * nothing; any check of Password against ReEnteredPassword and any setting of ErrorMsg happen in
 * callers.
 */
using System;
using System.Runtime.Serialization;
using Catel.Data;

namespace RalleVan.Models
{
    [Serializable]
    public class SecuritySettingsModel : ModelBase
    {
        public SecuritySettingsModel()
        {

        }

        protected SecuritySettingsModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #region Property

        /// <summary>
        /// Username, both password fields and ErrorMsg have no defaults and read as null until set.
        /// </summary>
        public static readonly PropertyData UsernameProperty = RegisterProperty("Username", typeof(string));

        public string Username
        {
            get { return GetValue<string>(UsernameProperty); }
            set { SetValue(UsernameProperty, value); }
        }

        public static readonly PropertyData PasswordProperty = RegisterProperty("Password", typeof(string));

        public string Password
        {
            get { return GetValue<string>(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        public static readonly PropertyData ReEnteredPasswordProperty = RegisterProperty("ReEnteredPassword", typeof(string));

        public string ReEnteredPassword
        {
            get { return GetValue<string>(ReEnteredPasswordProperty); }
            set { SetValue(ReEnteredPasswordProperty, value); }
        }

        public static readonly PropertyData ErrorMsgProperty = RegisterProperty("ErrorMsg", typeof(string));

        public string ErrorMsg
        {
            get { return GetValue<string>(ErrorMsgProperty); }
            set { SetValue(ErrorMsgProperty, value); }
        }

        /// <summary>
        /// ForegroundColor is a colour name held as a string, defaulting to "Black", not a brush or
        /// colour value.
        /// </summary>
        public static readonly PropertyData ForegroundColorProperty = RegisterProperty<string>("ForegroundColor", typeof(string), "Black");

        public string ForegroundColor
        {
            get { return GetValue<string>(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }

        #endregion
    }
}
