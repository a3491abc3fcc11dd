/*
 * Describes one file in error by its name, its path and an error text, each a string property kept
 * by the Catel base class.
 */
using System;
using Catel.Data;

namespace RalleVan.Models
{
    [Serializable]
    public class FileInErrorModel : ModelBase
    {
        /// <summary>
        /// All three strings are registered with an empty-string default, so a new instance returns
        /// empty text rather than nothing until a value is set.
        /// </summary>
        public static readonly PropertyData FileNameProperty = RegisterProperty("FileName", typeof(string), "");
        public static readonly PropertyData FilePathProperty = RegisterProperty("FilePath", typeof(string), "");
        public static readonly PropertyData ErrorProperty = RegisterProperty("Error", typeof(string), "");

        public FileInErrorModel()
        {
        }

        /// <summary>
        /// Used when the model is rebuilt from serialized data; it only forwards to the base class.
        /// </summary>
        protected FileInErrorModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        public string FileName
        {
            get { return GetValue<string>(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }
        public string FilePath
        {
            get { return GetValue<string>(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }
        public string Error
        {
            get { return GetValue<string>(ErrorProperty); }
            set { SetValue(ErrorProperty, value); }
        }

    }

}
