/*
 * Holds two boolean program settings as Catel properties that raise change notifications when set.
 */
using System;
using System.Runtime.Serialization;
using Catel.Data;

namespace RalleVan.Models
{
    [Serializable]
    public class ProgramSettingsModel : ModelBase
    {
        public ProgramSettingsModel()
        {

        }

        /// <summary>
        /// Restores both flags from serialized data through the base constructor.
        /// </summary>
        protected ProgramSettingsModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #region Property

        /// <summary>
        /// SslEnabled starts true through the typed registration, while SaveSettings below is
        /// registered with no default value.
        /// </summary>
        public static readonly PropertyData SslEnabledProperty = RegisterProperty<bool>("SslEnabled", typeof(bool), true);

        public bool SslEnabled
        {
            get { return GetValue<bool>(SslEnabledProperty); }
            set { SetValue(SslEnabledProperty, value); }
        }

        public static readonly PropertyData SaveSettingsProperty = RegisterProperty("SaveSettings", typeof(bool));

        public bool SaveSettings
        {
            get { return GetValue<bool>(SaveSettingsProperty); }
            set { SetValue(SaveSettingsProperty, value); }
        }

        #endregion
    }
}
