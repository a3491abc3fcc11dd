/*
 * Holds a yes/no prompt's title and message plus the Answer flag as Catel properties; bound views
 * see each change through the base class notifications.
 */
using System;
using System.Runtime.Serialization;
using Catel.Data;

namespace RalleVan.Models
{
    [Serializable]
    public class MetroYesNoModel : ModelBase
    {
        public MetroYesNoModel()
        {

        }

        protected MetroYesNoModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #region Property

        /// <summary>
        /// Title and message are registered without defaults and read as null until set.
        /// </summary>
        public static readonly PropertyData MessageBoxTitleProperty = RegisterProperty("MessageBoxTitle", typeof(string));

        public string MessageBoxTitle
        {
            get { return GetValue<string>(MessageBoxTitleProperty); }
            set { SetValue(MessageBoxTitleProperty, value); }
        }

        public static readonly PropertyData MessageBoxMessageProperty = RegisterProperty("MessageBoxMessage", typeof(string));

        public string MessageBoxMessage
        {
            get { return GetValue<string>(MessageBoxMessageProperty); }
            set { SetValue(MessageBoxMessageProperty, value); }
        }

        /// <summary>
        /// Answer defaults to true, so code that reads it before anything sets it gets a yes.
        /// </summary>
        public static readonly PropertyData AnswerProperty = RegisterProperty("Answer", typeof(bool), true);

        public bool Answer
        {
            get { return GetValue<bool>(AnswerProperty); }
            set { SetValue(AnswerProperty, value); }
        }

        #endregion
    }
}
