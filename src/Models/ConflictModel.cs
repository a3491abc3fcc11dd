/*
 * Gathers the data the conflict dialog shows: a single "All" row, a list of per-file conflict
 * pairs, and the two devices involved. It holds these as Catel registered properties. Only the
 * list is created up front, because callers add to it directly, while AllPair, Device1 and Device2
 * stay unset until a caller assigns them.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Catel.Data;

namespace RalleVan.Models
{
    /// <summary>
    /// The conflict dialog's data: the "All" row, one pair per conflicting file, and the two
    /// devices. ConflictPairs is created here, since the sync page adds to it and clears it.
    /// </summary>
    [Serializable]
    public class ConflictModel : ModelBase
    {
        /// <summary>
        /// ConflictPairs is created here so that callers can call Add without a null check, as the
        /// tests do straight after construction.
        /// </summary>
        public ConflictModel()
        {
            ConflictPairs = new ObservableCollection<ConflictPairModel>();
        }

        /// <summary>
        /// Deserialization skips the constructor above, so ConflictPairs comes only from what the
        /// base restores.
        /// </summary>
        protected ConflictModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #region Property

        public static readonly PropertyData AllPairProperty = RegisterProperty("AllPair", typeof(ConflictPairModel));

        public ConflictPairModel AllPair
        {
            get { return GetValue<ConflictPairModel>(AllPairProperty); }
            set { SetValue(AllPairProperty, value); }
        }

        public static readonly PropertyData ConflictPairsProperty = RegisterProperty("ConflictPairs", typeof(ObservableCollection<ConflictPairModel>));

        public ObservableCollection<ConflictPairModel> ConflictPairs
        {
            get { return GetValue<ObservableCollection<ConflictPairModel>>(ConflictPairsProperty); }
            set { SetValue(ConflictPairsProperty, value); }
        }

        /// <summary>
        /// Device1 and Device2 are not set by the constructor; whoever builds the model has to
        /// assign them.
        /// </summary>
        public static readonly PropertyData Device1Property = RegisterProperty("Device1", typeof(MyDeviceModel));

        public MyDeviceModel Device1
        {
            get { return GetValue<MyDeviceModel>(Device1Property); }
            set { SetValue(Device1Property, value); }
        }

        public static readonly PropertyData Device2Property = RegisterProperty("Device2", typeof(MyDeviceModel));

        public MyDeviceModel Device2
        {
            get { return GetValue<MyDeviceModel>(Device2Property); }
            set { SetValue(Device2Property, value); }
        }

        #endregion
    }
}
