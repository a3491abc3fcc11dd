/*
 * Holds the folder pairs set up between two devices, the two devices themselves, and a flag for
 * propagating deletes. All are registered Catel properties, so the base class stores each value
 * and raises change notifications when one is set.
 */
using System;
using System.Collections.ObjectModel;
using Catel.Data;

namespace RalleVan.Models
{
    [Serializable]
    public class FolderPairsModel : ModelBase
    {
        public static readonly PropertyData FolderPairsProperty = RegisterProperty("FolderPairs", typeof(ObservableCollection<FolderPairModel>));
        public static readonly PropertyData Device1Property = RegisterProperty("Device1", typeof(MyDeviceModel));
        public static readonly PropertyData Device2Property = RegisterProperty("Device2", typeof(MyDeviceModel));
        /// <summary>
        /// PropagateDeletes is registered with a default of false, so a new instance reports false
        /// until a caller sets it.
        /// </summary>
        public static readonly PropertyData PropagateDeletesProperty = RegisterProperty("PropagateDeletes", typeof(bool), false);

        /// <summary>
        /// Unlike ErrorsListModel, this constructor creates no FolderPairs collection, so a caller
        /// must assign one before adding pairs.
        /// </summary>
        public FolderPairsModel()
        {
        }

        /// <summary>
        /// The serialization constructor only forwards to the base class, which restores the stored
        /// values.
        /// </summary>
        protected FolderPairsModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        public ObservableCollection<FolderPairModel> FolderPairs
        {
            get { return GetValue<ObservableCollection<FolderPairModel>>(FolderPairsProperty); }
            set { SetValue(FolderPairsProperty, value); }
        }
        public MyDeviceModel Device1
        {
            get { return GetValue<MyDeviceModel>(Device1Property); }
            set { SetValue(Device1Property, value); }
        }
        public MyDeviceModel Device2
        {
            get { return GetValue<MyDeviceModel>(Device2Property); }
            set { SetValue(Device2Property, value); }
        }
        public bool PropagateDeletes
        {
            get { return GetValue<bool>(PropagateDeletesProperty); }
            set { SetValue(PropagateDeletesProperty, value); }
        }


    }
}
