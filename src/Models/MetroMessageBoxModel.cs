/*
 * Holds the title and one message line for a message box view as Catel properties, so a bound view
 * updates when either is set. Both start as null because they are registered without defaults.
 */
using System;
using System.Runtime.Serialization;
using Catel.Data;

namespace RalleVan.Models
{
    [Serializable]
    public class MetroMessageBoxModel : ModelBase
    {
        public MetroMessageBoxModel()
        {

        }

        /// <summary>
        /// Restores both strings from serialized data through the base constructor.
        /// </summary>
        protected MetroMessageBoxModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #region Property

        public static readonly PropertyData MessageBoxTitleProperty = RegisterProperty("MessageBoxTitle", typeof(string));

        public string MessageBoxTitle
        {
            get { return GetValue<string>(MessageBoxTitleProperty); }
            set { SetValue(MessageBoxTitleProperty, value); }
        }

        public static readonly PropertyData MessageBoxMessage1Property = RegisterProperty("MessageBoxMessage1", typeof(string));

        public string MessageBoxMessage1
        {
            get { return GetValue<string>(MessageBoxMessage1Property); }
            set { SetValue(MessageBoxMessage1Property, value); }
        }

        #endregion
    }
}
