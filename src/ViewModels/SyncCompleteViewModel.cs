/*
 * Shows the results of a finished sync and closes itself through the message mediator. The
 * SyncCompleteModel passed in backs eight mapped properties: file counts, bytes transferred,
 * conflicts, errors and transfer time. Each is kept in step by name with the model. DoOK sends
 * "SyncDialogComplete" with a payload of 0.
 */
using Catel.Data;
using Catel.MVVM;
using Catel.Messaging;
using System;
using Catel.Collections;
using RalleVan.Models;

namespace RalleVan.ViewModels
{
	/// <summary>
	/// SyncCompleteView view model.
	/// </summary>
	public class SyncCompleteViewModel : ViewModelBase
	{
        #region Constructors
        /// <summary>
        /// The command is created before the model is set; setting the model is what fills the
        /// mapped properties from it.
        /// </summary>
        public SyncCompleteViewModel(SyncCompleteModel sm)
            : base(true)
        {
            DoOK = new Command(OnDoOKExecute);
            SyncCompleteModel = sm;
        }
        #endregion

		#region Properties
		
		public override string Title { get { return "View model title"; } }

		/// <summary>
		/// Gets or sets the property value.
		/// </summary>
        [Model]
        public SyncCompleteModel SyncCompleteModel
        {
            get { return GetValue<SyncCompleteModel>(SyncCompleteModelProperty); }
            private set { SetValue(SyncCompleteModelProperty, value); }
        }

        /// <summary>
        /// The [Model] attribute on this property makes it the target that every ViewModelToModel
        /// mapping below names.
        /// </summary>
        public static readonly PropertyData SyncCompleteModelProperty = RegisterProperty("SyncCompleteModel", typeof(SyncCompleteModel));

        /// <summary>
        /// The counts are unsigned, so none of them can hold a negative value.
        /// </summary>
        [ViewModelToModel(nameof(SyncCompleteModel))]
		public uint FilesSent
		{
			get { return GetValue<uint>(FilesSentProperty); }
			set { SetValue(FilesSentProperty, value); }
		}

		public static readonly PropertyData FilesSentProperty = RegisterProperty("FilesSent", typeof(uint));
                
        [ViewModelToModel(nameof(SyncCompleteModel))]
        public uint FilesReceived
        {
            get { return GetValue<uint>(FilesReceivedProperty); }
            set { SetValue(FilesReceivedProperty, value); }
        }

        public static readonly PropertyData FilesReceivedProperty = RegisterProperty("FilesReceived", typeof(uint));

        [ViewModelToModel(nameof(SyncCompleteModel))]
        public uint FilesRenamed
        {
            get { return GetValue<uint>(FilesRenamedProperty); }
            set { SetValue(FilesRenamedProperty, value); }
        }

        public static readonly PropertyData FilesRenamedProperty = RegisterProperty("FilesRenamed", typeof(uint));

        [ViewModelToModel(nameof(SyncCompleteModel))]
        public uint FilesDeleted
        {
            get { return GetValue<uint>(FilesDeletedProperty); }
            set { SetValue(FilesDeletedProperty, value); }
        }

        public static readonly PropertyData FilesDeletedProperty = RegisterProperty("FilesDeleted", typeof(uint));

        /// <summary>
        /// Unlike the uint counters, the byte total is a ulong, so totals above about 4.29 billion
        /// bytes still fit.
        /// </summary>
        [ViewModelToModel(nameof(SyncCompleteModel))]
        public ulong BytesTransferred
        {
            get { return GetValue<ulong>(BytesTransferredProperty); }
            set { SetValue(BytesTransferredProperty, value); }
        }

        public static readonly PropertyData BytesTransferredProperty = RegisterProperty("BytesTransferred", typeof(ulong));

        [ViewModelToModel(nameof(SyncCompleteModel))]
        public uint Conflicts
        {
            get { return GetValue<uint>(ConflictsProperty); }
            set { SetValue(ConflictsProperty, value); }
        }

        public static readonly PropertyData ConflictsProperty = RegisterProperty("Conflicts", typeof(uint));

        [ViewModelToModel(nameof(SyncCompleteModel))]
        public uint Errors
        {
            get { return GetValue<uint>(ErrorsProperty); }
            set { SetValue(ErrorsProperty, value); }
        }

        public static readonly PropertyData ErrorsProperty = RegisterProperty("Errors", typeof(uint));

        [ViewModelToModel(nameof(SyncCompleteModel))]
        public TimeSpan TransferTime
        {
            get { return GetValue<TimeSpan>(TransferTimeProperty); }
            set { SetValue(TransferTimeProperty, value); }
        }

        public static readonly PropertyData TransferTimeProperty = RegisterProperty("TransferTime", typeof(TimeSpan));


        #endregion

		#region Commands
		/// <summary>
		/// Gets the DoOK command.
		/// </summary>
		public Command DoOK { get; private set; }

		/// <summary>
		/// Method to invoke when the DoOK command is executed.
		/// </summary>
		private void OnDoOKExecute()
		{
            // The payload 0 carries nothing; receivers registered for the "SyncDialogComplete" tag
            // react to the tag alone.
            var mm = GetService<IMessageMediator>();
            mm.SendMessage<int>(0, "SyncDialogComplete");
		}
		#endregion

	}
}
