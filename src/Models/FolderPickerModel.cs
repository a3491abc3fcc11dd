/*
 * Holds the state of a folder-picking dialog as Catel-registered properties: a starting path, the
 * chosen path and two FolderModel values. Each property reads and writes through GetValue and
 * SetValue on the ModelBase property bag, so changes raise change notifications for bound views.
 * The protected constructor lets the serializer rebuild the stored values.
 */
using System;
using System.Runtime.Serialization;
using Catel.Data;

namespace RalleVan.Models
{
    [Serializable]
    public class FolderPickerModel : ModelBase
    {
        public FolderPickerModel(string path)
        {

        }

        protected FolderPickerModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #region Property

        /// <summary>
        /// Registered without a default, so InitialPath reads as null until a caller sets it.
        /// </summary>
        public static readonly PropertyData InitialPathProperty = RegisterProperty("InitialPath", typeof(string));

        public string InitialPath
        {
            get { return GetValue<string>(InitialPathProperty); }
            set { SetValue(InitialPathProperty, value); }
        }

        public static readonly PropertyData SelectedPathProperty = RegisterProperty("SelectedPath", typeof(string));

        public string SelectedPath
        {
            get { return GetValue<string>(SelectedPathProperty); }
            set { SetValue(SelectedPathProperty, value); }
        }

        public static readonly PropertyData InitialFolderModelProperty = RegisterProperty("InitialFolderModel", typeof(FolderModel));

        public FolderModel InitialFolderModel
        {
            get { return GetValue<FolderModel>(InitialFolderModelProperty); }
            set { SetValue(InitialFolderModelProperty, value); }
        }

        public static readonly PropertyData OtherFolderModelProperty = RegisterProperty("OtherFolderModel", typeof(FolderModel));

        public FolderModel OtherFolderModel
        {
            get { return GetValue<FolderModel>(OtherFolderModelProperty); }
            set { SetValue(OtherFolderModelProperty, value); }
        }

        #endregion
    }
}
