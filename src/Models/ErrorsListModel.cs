/*
 * Keeps an observable list of FileInErrorModel entries, one for each file reported in error.
 */
using System;
using Catel.Data;
using System.Collections.ObjectModel;

namespace RalleVan.Models
{
    [Serializable]
    public class ErrorsListModel : ModelBase
    {
        public static readonly PropertyData FilesInErrorProperty = RegisterProperty("FilesInError", typeof(ObservableCollection<FileInErrorModel>));
        /// <summary>
        /// The constructor starts with an empty collection so callers can add entries at once; the
        /// serialization constructor does not create one and relies on the restored values.
        /// </summary>
        public ErrorsListModel()
        {
            FilesInError = new ObservableCollection<FileInErrorModel>();
        }
        protected ErrorsListModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        public ObservableCollection<FileInErrorModel> FilesInError
        {
            get { return GetValue<ObservableCollection<FileInErrorModel>>(FilesInErrorProperty); }
            set { SetValue(FilesInErrorProperty, value); }
        }

    }
}
