/*
 * Holds two language name strings, a detected one and the one in use, as Catel properties that
 * raise change notifications when set.
 */
using System;
using System.Runtime.Serialization;
using Catel.Data;

namespace RalleVan.Models
{
    [Serializable]
    public class SelectLanguageModel : ModelBase
    {
        public SelectLanguageModel()
        {

        }

        /// <summary>
        /// Restores both strings through the base serialization constructor.
        /// </summary>
        protected SelectLanguageModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #region Property

        /// <summary>
        /// Both strings have no registered default, so they read as null until a caller fills them.
        /// </summary>
        public static readonly PropertyData DetectedLanguageProperty = RegisterProperty("DetectedLanguage", typeof(string));

        public string DetectedLanguage
        {
            get { return GetValue<string>(DetectedLanguageProperty); }
            set { SetValue(DetectedLanguageProperty, value); }
        }

        public static readonly PropertyData PresentLanguageProperty = RegisterProperty("PresentLanguage", typeof(string));

        public string PresentLanguage
        {
            get { return GetValue<string>(PresentLanguageProperty); }
            set { SetValue(PresentLanguageProperty, value); }
        }


        #endregion
    }
}
