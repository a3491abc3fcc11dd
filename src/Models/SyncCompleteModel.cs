/*
 * Holds the totals shown after a synchronization run: counts of sent, received, renamed and
 * deleted files, bytes moved, conflicts, errors and elapsed time. Every value is a Catel property,
 * so a view bound to it updates as each total is set.
 */
using Catel.Data;
using System;
using System.Runtime.Serialization;

namespace RalleVan.Models
{
    [Serializable]
    public class SyncCompleteModel : ModelBase
    {
        public SyncCompleteModel()
        {

        }

        /// <summary>
        /// Restores all totals from serialized data through the base constructor.
        /// </summary>
        protected SyncCompleteModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #region Property

        /// <summary>
        /// Each counter is registered with a default of 0, so a fresh instance reports zero for all
        /// totals; counts are unsigned and cannot hold negative values.
        /// </summary>
        public static readonly PropertyData FilesSentProperty = RegisterProperty<int>("FilesSent", typeof(uint), 0);

        public uint FilesSent
        {
            get { return GetValue<uint>(FilesSentProperty); }
            set { SetValue(FilesSentProperty, value); }
        }

        public static readonly PropertyData FilesReceivedProperty = RegisterProperty<int>("FilesReceived", typeof(uint), 0);

        public uint FilesReceived
        {
            get { return GetValue<uint>(FilesReceivedProperty); }
            set { SetValue(FilesReceivedProperty, value); }
        }

        public static readonly PropertyData FilesRenamedProperty = RegisterProperty<int>("FilesRenamed", typeof(uint), 0);

        public uint FilesRenamed
        {
            get { return GetValue<uint>(FilesRenamedProperty); }
            set { SetValue(FilesRenamedProperty, value); }
        }

        public static readonly PropertyData FilesDeletedProperty = RegisterProperty<int>("FilesDeleted", typeof(uint), 0);

        public uint FilesDeleted
        {
            get { return GetValue<uint>(FilesDeletedProperty); }
            set { SetValue(FilesDeletedProperty, value); }
        }

        /// <summary>
        /// BytesTransferred is a ulong, so totals past the uint limit of about 4.29 billion bytes
        /// still fit.
        /// </summary>
        public static readonly PropertyData BytesTransferredProperty = RegisterProperty<int>("BytesTransferred", typeof(ulong), 0);

        public ulong BytesTransferred
        {
            get { return GetValue<ulong>(BytesTransferredProperty); }
            set { SetValue(BytesTransferredProperty, value); }
        }

        public static readonly PropertyData ConflictsProperty = RegisterProperty<int>("Conflicts", typeof(uint), 0);

        public uint Conflicts
        {
            get { return GetValue<uint>(ConflictsProperty); }
            set { SetValue(ConflictsProperty, value); }
        }

        /// <summary>
        /// Conflicts and Errors count problems separately from the file totals above.
        /// </summary>
        public static readonly PropertyData ErrorsProperty = RegisterProperty<int>("Errors", typeof(uint), 0);

        public uint Errors
        {
            get { return GetValue<uint>(ErrorsProperty); }
            set { SetValue(ErrorsProperty, value); }
        }

        /// <summary>
        /// TransferTime is registered without a default value, unlike the counters.
        /// </summary>
        public static readonly PropertyData TransferTimeProperty = RegisterProperty("TransferTime", typeof(TimeSpan));

        public TimeSpan TransferTime
        {
            get { return GetValue<TimeSpan>(TransferTimeProperty); }
            set { SetValue(TransferTimeProperty, value); }
        }

        #endregion
    }
}
