/*
 * Describes one file on one side of a sync conflict: its name, path, size, date, thumbnail and
 * whether it is the local copy. The values are Catel registered properties, so the parameterless
 * constructor leaves them at their defaults and callers fill them in with object initializers.
 */
using System;
using System.Runtime.Serialization;
using Catel.Data;

namespace RalleVan.Models
{
    /// <summary>
    /// One side of a conflict. The "All" row uses FileSize 1 and no date, which the size and date
    /// converters show as blank.
    /// </summary>
    [Serializable]
    public class ConflictFileModel : ModelBase
    {
        /// <summary>
        /// No values are set here; the tests build the "All" row from this empty form and the named
        /// rows with an initializer.
        /// </summary>
        public ConflictFileModel()
        {
        }

        /// <summary>
        /// This is the deserialization path that [Serializable] needs; the base constructor
        /// restores the registered property values.
        /// </summary>
        protected ConflictFileModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #region Property

        public static readonly PropertyData FileNameProperty = RegisterProperty("FileName", typeof(string));

        public string FileName
        {
            get { return GetValue<string>(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        public static readonly PropertyData FilePathProperty = RegisterProperty("FilePath", typeof(string));

        public string FilePath
        {
            get { return GetValue<string>(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        /// <summary>
        /// The default is false, so a file counts as remote unless a caller marks it local.
        /// </summary>
        public static readonly PropertyData IsLocalProperty = RegisterProperty("IsLocal", typeof(bool), false);

        public bool IsLocal
        {
            get { return GetValue<bool>(IsLocalProperty); }
            set { SetValue(IsLocalProperty, value); }
        }

        /// <summary>
        /// FileSize is unsigned, so it can never be negative; the existing summary explains how 1
        /// is used.
        /// </summary>
        public static readonly PropertyData FileSizeProperty = RegisterProperty("FileSize", typeof(ulong));

        public ulong FileSize
        {
            get { return GetValue<ulong>(FileSizeProperty); }
            set { SetValue(FileSizeProperty, value); }
        }

        /// <summary>
        /// This is registered with no default value, so an unset date is whatever the registration
        /// supplies.
        /// </summary>
        public static readonly PropertyData DateInfoProperty = RegisterProperty("DateInfo", typeof(DateTime));

        public DateTime DateInfo
        {
            get { return GetValue<DateTime>(DateInfoProperty); }
            set { SetValue(DateInfoProperty, value); }
        }

        public static readonly PropertyData ThumbnailImageProperty = RegisterProperty("ThumbnailImage", typeof(Uri));

        public Uri ThumbnailImage
        {
            get { return GetValue<Uri>(ThumbnailImageProperty); }
            set { SetValue(ThumbnailImageProperty, value); }
        }

        #endregion
    }
}
