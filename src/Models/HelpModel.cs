/*
 * Carries the values a help view shows: the program version, serial numbers for several platforms,
 * and Visibility flags that decide which of them appear. All are Catel properties kept in the
 * ModelBase property bag, so setting one raises a change notification that bound controls react
 * to. Nothing in the class sets the flags; callers switch them to Visible as needed.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;
using Catel.Data;

namespace RalleVan.Models
{
    [Serializable]
    public class HelpModel : ModelBase
    {
        public HelpModel()
        {

        }

        /// <summary>
        /// Used by the serializer to restore property values; the base constructor reads them from
        /// info.
        /// </summary>
        protected HelpModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #region Property
        /// <summary>
        /// String properties registered without a default read as null until a caller assigns them.
        /// </summary>
        public static readonly PropertyData ProgramVersionProperty = RegisterProperty("ProgramVersion", typeof(string));

        public string ProgramVersion
        {
            get { return GetValue<string>(ProgramVersionProperty); }
            set { SetValue(ProgramVersionProperty, value); }
        }

        public static readonly PropertyData AndroidSerialNumberProperty = RegisterProperty("AndroidSerialNumber", typeof(string));

        public string AndroidSerialNumber
        {
            get { return GetValue<string>(AndroidSerialNumberProperty); }
            set { SetValue(AndroidSerialNumberProperty, value); }
        }

        public static readonly PropertyData WindowsSerialNumberProperty = RegisterProperty("WindowsSerialNumber", typeof(string));

        public string WindowsSerialNumber
        {
            get { return GetValue<string>(WindowsSerialNumberProperty); }
            set { SetValue(WindowsSerialNumberProperty, value); }
        }

        /// <summary>
        /// A separate string from WindowsSerialNumber; setting one does not change the other.
        /// </summary>
        public static readonly PropertyData WindowsSerialNumberTextProperty = RegisterProperty("WindowsSerialNumberText", typeof(string));

        public string WindowsSerialNumberText
        {
            get { return GetValue<string>(WindowsSerialNumberTextProperty); }
            set { SetValue(WindowsSerialNumberTextProperty, value); }
        }

        /// <summary>
        /// Starts as Hidden, which keeps its layout space; the single and multi Windows serial
        /// flags both default to Hidden, so neither shows until one is set.
        /// </summary>
        public static readonly PropertyData ShowSingleWindowsSerialNumberProperty = RegisterProperty("ShowSingleWindowsSerialNumber", typeof(Visibility), Visibility.Hidden);

        public Visibility ShowSingleWindowsSerialNumber
        {
            get { return GetValue<Visibility>(ShowSingleWindowsSerialNumberProperty); }
            set { SetValue(ShowSingleWindowsSerialNumberProperty, value); }
        }

        public static readonly PropertyData ShowMultiWindowsSerialNumberProperty = RegisterProperty("ShowMultiWindowsSerialNumber", typeof(Visibility), Visibility.Hidden);

        public Visibility ShowMultiWindowsSerialNumber
        {
            get { return GetValue<Visibility>(ShowMultiWindowsSerialNumberProperty); }
            set { SetValue(ShowMultiWindowsSerialNumberProperty, value); }
        }

        public static readonly PropertyData OSXSerialNumberProperty = RegisterProperty("OSXSerialNumber", typeof(string));

        public string OSXSerialNumber
        {
            get { return GetValue<string>(OSXSerialNumberProperty); }
            set { SetValue(OSXSerialNumberProperty, value); }
        }

        /// <summary>
        /// Unlike the other flags this defaults to Collapsed, so the Android row takes no layout
        /// space until it is made visible.
        /// </summary>
        public static readonly PropertyData ShowAndroidSerialNumberProperty = RegisterProperty("ShowAndroidSerialNumber", typeof(Visibility), Visibility.Collapsed);

        public Visibility ShowAndroidSerialNumber
        {
            get { return GetValue<Visibility>(ShowAndroidSerialNumberProperty); }
            set { SetValue(ShowAndroidSerialNumberProperty, value); }
        }

        public static readonly PropertyData ShowOSXSerialNumberProperty = RegisterProperty("ShowOSXSerialNumber", typeof(Visibility), Visibility.Hidden);

        public Visibility ShowOSXSerialNumber
        {
            get { return GetValue<Visibility>(ShowOSXSerialNumberProperty); }
            set { SetValue(ShowOSXSerialNumberProperty, value); }
        }

        /// <summary>
        /// Defaults to Hidden like most flags here, so the renewal text stays invisible but still
        /// reserves its space.
        /// </summary>
        public static readonly PropertyData ShowRenewalTextProperty = RegisterProperty("ShowRenewalText", typeof(Visibility), Visibility.Hidden);

        public Visibility ShowRenewalText
        {
            get { return GetValue<Visibility>(ShowRenewalTextProperty); }
            set { SetValue(ShowRenewalTextProperty, value); }
        }

        #endregion
    }
}
