/*
 * Describes one file as a Catel model: its name, size, paths, progress and transfer state, plus
 * boolean flags whose names indicate which parts of the entry are shown. Every value sits in the
 * base class's property store, reached through the PropertyData fields registered at the end of
 * the class. FileSize and SizeInfo are coupled, because setting the size also refreshes the
 * formatted size text. Callers never supply that text themselves, since whatever they assign to
 * SizeInfo is discarded.
 */
namespace RalleVan.Models
{
    #region

    using System;
    using Catel.Data;

    #endregion

    public class FileModel : ModelBase
    {
        #region Constructors

        public FileModel()
        {
        }

        /// <summary>
        /// Assigning FileSize here also fills SizeInfo, so a file built this way has its size text
        /// ready at once. With the parameterless constructor, SizeInfo stays unset until FileSize
        /// is first assigned.
        /// </summary>
        public FileModel(string fileName, ulong fileSize, string filePath, bool bdoProgress)
        {
            this.FileName = fileName;
            this.FileSize = fileSize;
            this.FilePath = filePath;
            this.bDoProgress = bdoProgress;
        }

        #endregion

        #region Properties

        public string FileName
        {
            get { return GetValue<string>(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        public ulong FileSize
        {
            get { return GetValue<ulong>(FileSizeProperty); }
            set
            {
                // The size has to be stored before SizeInfo is touched, because the SizeInfo
                // setter formats whatever FileSize currently returns. Swapping these two lines
                // would leave SizeInfo showing the previous size.
                SetValue(FileSizeProperty, value);
                // The empty string only triggers the SizeInfo setter, which throws the value away
                // and rebuilds the text from FileSize.
                SizeInfo = "";
            }
        }

        public string SizeInfo
        {
            get { return GetValue<string>(SizeInfoProperty); }
            // Ignores the incoming value and stores FileSize formatted through
            // FolderModel.FileSizeFormatProvider with the "fs" format specifier. As a result,
            // SizeInfo always reflects the current size no matter what a caller assigns to it.
            set { SetValue(SizeInfoProperty, string.Format(new FolderModel.FileSizeFormatProvider(), "{0:fs}", FileSize)); }
        }

        /// <summary>
        /// Kept apart from FileName; nothing in this class fills it, so it stays unset unless
        /// assigned from outside.
        /// </summary>
        public string SecondFileName
        {
            get { return this.GetValue<string>(SecondFileNameProperty); }
            set { this.SetValue(SecondFileNameProperty, value); }
        }

        public string FilePath
        {
            get { return GetValue<string>(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        /// <summary>
        /// Stored separately from FilePath, and this class never derives either value from the
        /// other.
        /// </summary>
        public string LongFilePath
        {
            get { return GetValue<string>(LongFilePathProperty); }
            set { SetValue(LongFilePathProperty, value); }
        }

        public bool bDoProgress
        {
            get { return GetValue<bool>(bDoProgressProperty); }
            set { SetValue(bDoProgressProperty, value); }
        }

        public bool bShowOperation
        {
            get { return GetValue<bool>(bShowOperationProperty); }
            set { SetValue(bShowOperationProperty, value); }
        }

        public bool bShowSecondFilename
        {
            get { return GetValue<bool>(bShowSecondFilenameProperty); }
            set { SetValue(bShowSecondFilenameProperty, value); }
        }

        public bool bShowSize
        {
            get { return GetValue<bool>(bShowSizeProperty); }
            set { SetValue(bShowSizeProperty, value); }
        }


        public int CurrentProgress
        {
            get { return GetValue<int>(CurrentProgressProperty); }
            set { SetValue(CurrentProgressProperty, value); }
        }

        public Uri OperationImage
        {
            get { return GetValue<Uri>(OperationImageProperty); }
            set { SetValue(OperationImageProperty, value); }
        }

        public Uri ThumbnailImage
        {
            get { return GetValue<Uri>(ThumbnailImageProperty); }
            set { SetValue(ThumbnailImageProperty, value); }
        }

        public bool IsTransferring
        {
            get { return GetValue<bool>(IsTransferringProperty); }
            set { SetValue(IsTransferringProperty, value); }
        }

        /// <summary>
        /// Uses the same ulong type as FileSize, but this class does not tie it to FileSize or to
        /// CurrentProgress. Callers that update one of these values must keep the others consistent
        /// themselves.
        /// </summary>
        public ulong BytesTransferred
        {
            get { return GetValue<ulong>(BytesTransferredProperty); }
            set { SetValue(BytesTransferredProperty, value); }
        }

        public bool IsLocal
        {
            get { return GetValue<bool>(IsLocalProperty); }
            set { SetValue(IsLocalProperty, value); }
        }

        /// <summary>
        /// Each registration's name string should equal its property's name, because the base class
        /// identifies the property by that string. Renaming a property without also changing its
        /// string would break the link between the two.
        /// </summary>
        public static readonly PropertyData FileNameProperty = RegisterProperty("FileName", typeof (string));

        public static readonly PropertyData FileSizeProperty = RegisterProperty("FileSize", typeof (ulong));

        /// <summary>
        /// Registered like any other property, yet its stored value only ever comes from the
        /// formatting done in the SizeInfo setter.
        /// </summary>
        public static readonly PropertyData SizeInfoProperty = RegisterProperty("SizeInfo", typeof (string));

        public static readonly PropertyData SecondFileNameProperty = RegisterProperty("SecondFileName", typeof (string));

        public static readonly PropertyData FilePathProperty = RegisterProperty("FilePath", typeof (string));

        public static readonly PropertyData LongFilePathProperty = RegisterProperty("LongFilePath", typeof (string));

        public static readonly PropertyData bDoProgressProperty = RegisterProperty("bDoProgress", typeof(bool));

        public static readonly PropertyData bShowOperationProperty = RegisterProperty("bShowOperation", typeof (bool));

        /// <summary>
        /// One registration that is written across two lines; the name string still has to match
        /// bShowSecondFilename exactly.
        /// </summary>
        public static readonly PropertyData bShowSecondFilenameProperty = RegisterProperty("bShowSecondFilename",
            typeof (bool));

        public static readonly PropertyData bShowSizeProperty = RegisterProperty("bShowSize", typeof (bool));

        public static readonly PropertyData CurrentProgressProperty = RegisterProperty("CurrentProgress", typeof (int));

        public static readonly PropertyData OperationImageProperty = RegisterProperty("OperationImage", typeof (Uri));

        public static readonly PropertyData ThumbnailImageProperty = RegisterProperty("ThumbnailImage", typeof (Uri));

        public static readonly PropertyData IsTransferringProperty = RegisterProperty("IsTransferring", typeof (bool));

        public static readonly PropertyData BytesTransferredProperty = RegisterProperty("BytesTransferred", typeof (ulong));

        public static readonly PropertyData IsLocalProperty = RegisterProperty("IsLocal", typeof (bool));

        #endregion
    }
}
