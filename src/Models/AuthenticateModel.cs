/*
 * Holds the username, password, device name, prompt text and "remember" choice for signing in to
 * one device, as Catel registered properties that are read and written through GetValue and
 * SetValue. The device name comes in through the constructor, and the other values are filled in
 * afterwards.
 */
using System;
using System.Runtime.Serialization;
using Catel.Data;

namespace RalleVan.Models
{
    /// <summary>
    /// The credentials typed for one device, and the prompt shown above them.
    /// </summary>
    [Serializable]
    public class AuthenticateModel : ModelBase
    {
        /// <summary>
        /// Only DeviceName is set here, so Username, Password and EnterMsg keep their registered
        /// defaults until they are set.
        /// </summary>
        public AuthenticateModel(string deviceName)
        {
            DeviceName = deviceName;
        }

        /// <summary>
        /// This is the deserialization path that [Serializable] needs; the base constructor
        /// restores the registered property values from info.
        /// </summary>
        protected AuthenticateModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #region Property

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

        public static readonly PropertyData DeviceNameProperty = RegisterProperty("DeviceName", typeof(string));

        public string DeviceName
        {
            get { return GetValue<string>(DeviceNameProperty); }
            set { SetValue(DeviceNameProperty, value); }
        }

        public static readonly PropertyData EnterMsgProperty = RegisterProperty("EnterMsg", typeof(string));

        public string EnterMsg
        {
            get { return GetValue<string>(EnterMsgProperty); }
            set { SetValue(EnterMsgProperty, value); }
        }

        /// <summary>
        /// The registered default is false, so a new model starts with "remember" unchecked.
        /// </summary>
        public static readonly PropertyData RememberProperty = RegisterProperty("Remember", typeof(bool), false);

        public bool Remember
        {
            get { return GetValue<bool>(RememberProperty); }
            set { SetValue(RememberProperty, value); }
        }

        #endregion
    }
}
