namespace RalleVan.ViewModels
{
	using System;
	using System.ComponentModel;
	using System.Windows.Threading;

	using Catel.Data;
	using Catel.MVVM;
	using Catel.Messaging;

	using RalleVan.Models;
	using System.Security.Permissions;
	using TraceTool;


	public class FileViewModel : ViewModelBase
	{
		#region Fields

		/// <summary>
		/// Register the FileModel property so it is known in the class.
		/// </summary>
		public static readonly PropertyData FileModelProperty = RegisterProperty("FileModel", typeof(FileModel), null, null, true, true);

		/// <summary>
		/// Register the FileName property so it is known in the class.
		/// </summary>
		public static readonly PropertyData FileNameProperty = RegisterProperty("FileName", typeof(string), null, null, true, true);

		/// <summary>
		/// Register the FileSize property so it is known in the class.
		/// </summary>
		public static readonly PropertyData FileSizeProperty = RegisterProperty("FileSize", typeof(ulong), null, null, true, true);

		/// <summary>
		/// Register the SizeInfo property so it is known in the class.
		/// </summary>
		public static readonly PropertyData SizeInfoProperty = RegisterProperty("SizeInfo", typeof(string), null, null, true, true);

		/// <summary>
		/// Register the SecondFileName property so it is known in the class.
		/// </summary>
		public static readonly PropertyData SecondFileNameProperty = RegisterProperty("SecondFileName", typeof(string), null, null, true, true);

		/// <summary>
		/// Register the FilePath property so it is known in the class.
		/// </summary>
		public static readonly PropertyData FilePathProperty = RegisterProperty("FilePath", typeof(string), null, null, true, true);

		/// <summary>
		/// Register the LongFilePath property so it is known in the class.
		/// </summary>
		public static readonly PropertyData LongFilePathProperty = RegisterProperty("LongFilePath", typeof(string), null, null, true, true);

		/// <summary>
		/// Register the bDoProgress property so it is known in the class.
		/// </summary>
		public static readonly PropertyData bDoProgressProperty = RegisterProperty("bDoProgress", typeof(bool), null, null, true, true);

		/// <summary>
		/// Register the bShowOperation property so it is known in the class.
		/// </summary>
		public static readonly PropertyData bShowOperationProperty = RegisterProperty("bShowOperation", typeof(bool), null, null, true, true);

		/// <summary>
		/// Register the bShowSecondFilename property so it is known in the class.
		/// </summary>
		public static readonly PropertyData bShowSecondFilenameProperty = RegisterProperty("bShowSecondFilename", typeof(bool), null, null, true, true);
		/// <summary>
		/// Register the bShowSize property so it is known in the class.
		/// </summary>
		public static readonly PropertyData bShowSizeProperty = RegisterProperty("bShowSize", typeof(bool), null, null, true, true);

		/// <summary>
		/// Register the CurrentProgress property so it is known in the class.
		/// </summary>
		public static readonly PropertyData CurrentProgressProperty = RegisterProperty("CurrentProgress", typeof(int), null, null, true, true);

		/// <summary>
		/// The operation image.
		/// </summary>
		public static readonly PropertyData OperationImageProperty = RegisterProperty("OperationImage", typeof(Uri), null, null, true, true);

		/// <summary>
		/// The thumbnail image.
		/// </summary>
		public static readonly PropertyData ThumbnailImageProperty = RegisterProperty("ThumbnailImage", typeof(Uri), null, null, true, true);


		/// <summary>
		/// The is transferring.
		/// </summary>
		public static readonly PropertyData IsTransferringProperty = RegisterProperty("IsTransferring", typeof(bool), null, null, true, true);

		/// <summary>
		/// The bytes transferred.
		/// </summary>
		public static readonly PropertyData BytesTransferredProperty = RegisterProperty("BytesTransferred", typeof(ulong), null, null, true, true);

		/// <summary>
		/// The local Property Data.
		/// </summary>
		public static readonly PropertyData IsLocalProperty = RegisterProperty("IsLocal", typeof(bool), null, null, true, true);

		private bool bIsTransferring;

		private ulong bytesPreviouslyTransferred = 0;

		/// <summary>
		/// A single worker is reused for every start and cancel of this file's transfer.
		/// </summary>
		private readonly BackgroundWorker bw = new BackgroundWorker { WorkerSupportsCancellation = true };

		#endregion


		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="FileViewModel"/> class.
		/// </summary>
		/// <param name="fileModel">
		/// The file model.
		/// </param>
		public FileViewModel(FileModel fileModel) : base(true,false,false)
		{
			this.FileModel = fileModel;

			// Progress messages are tagged with the long path, prefixed "S" when IsLocal is set
			// and "R" otherwise. Only a message with the same tag reaches OnProgress.
			IMessageMediator mediator = this.ServiceLocator.ResolveType<Catel.Messaging.IMessageMediator>();
			if (this.FileModel.LongFilePath != null)
			{
				string msg;
				if (this.IsLocal)
				{
					msg = "S" + this.FileModel.LongFilePath;
				}
				else
				{
					msg = "R" + this.FileModel.LongFilePath;
				}
				TTrace.Debug.Send(string.Format("Registering Message {0}",msg));
				// Unregistering first keeps a single registration for this tag when the same path
				// is registered again, so OnProgress runs once per message.
				mediator.Unregister<ulong>(this, OnProgress, msg);
				mediator.Register<ulong>(this, OnProgress, msg);
			}
			this.StartTransfer = new Command(this.OnStartTransfer);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the file model.
		/// </summary>
		[Model]
		public FileModel FileModel
		{
			get { return GetValue<FileModel>(FileModelProperty); }
			private set { SetValue(FileModelProperty, value); }
		}

		/// <summary>
		/// Gets or sets the file name.
		/// </summary>
		[ViewModelToModel("FileModel")]
		public string FileName
		{
			get { return GetValue<string>(FileNameProperty); }
			set { SetValue(FileNameProperty, value); }
		}

		/// <summary>
		/// Gets or sets the file size.
		/// </summary>
		[ViewModelToModel("FileModel")]
		public ulong FileSize
		{
			get { return GetValue<ulong>(FileSizeProperty); }
			set { SetValue(FileSizeProperty, value); }
		}

		/// <summary>
		/// Gets or sets the size info.
		/// </summary>
		[ViewModelToModel("FileModel")]
		public string SizeInfo
		{
			get { return GetValue<string>(SizeInfoProperty); }
			set { SetValue(SizeInfoProperty, value); }
		}

		/// <summary>
		/// Gets or sets the second file name.
		/// </summary>
		[ViewModelToModel("FileModel")]
		public string SecondFileName
		{
			get { return GetValue<string>(SecondFileNameProperty); }
			set { SetValue(SecondFileNameProperty, value); }
		}

		/// <summary>
		/// Gets or sets the file path.
		/// </summary>
		[ViewModelToModel("FileModel")]
		public string FilePath
		{
			get { return GetValue<string>(FilePathProperty); }
			set { SetValue(FilePathProperty, value); }
		}


		/// <summary>
		/// Gets or sets the long file path.
		/// </summary>
		[ViewModelToModel("FileModel")]
		public string LongFilePath
		{
			get { return GetValue<string>(LongFilePathProperty); }
			set
			{
				string oldMsg = (this.IsLocal ? "S" : "R") + LongFilePath;
				SetValue(LongFilePathProperty, value);
				// The tag is rebuilt from FileModel.LongFilePath rather than from value. When the
				// model property is mapped to this view model, that value is expected to already
				// match the one just set. The old path's tag is dropped first.
				IMessageMediator mediator = this.ServiceLocator.ResolveType<Catel.Messaging.IMessageMediator>();
				mediator.Unregister<ulong>(this, OnProgress, oldMsg);
				if (value != null)
				{
					string msg;
					if (this.IsLocal)
					{
						msg = "S" + this.FileModel.LongFilePath;
					}
					else
					{
						msg = "R" + this.FileModel.LongFilePath;
					}
					TTrace.Debug.Send(string.Format("Registering Message {0}",msg));
					mediator.Unregister<ulong>(this, OnProgress, msg);
					mediator.Register<ulong>(this, OnProgress, msg);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether b do progress.
		/// </summary>
		[ViewModelToModel("FileModel")]
		public bool bDoProgress
		{
			get { return GetValue<bool>(bDoProgressProperty); }
			set { SetValue(bDoProgressProperty, value); }
		}



		/// <summary>
		/// Gets or sets a value indicating whether b show operation.
		/// </summary>
		[ViewModelToModel("FileModel")]
		public bool bShowOperation
		{
			get { return GetValue<bool>(bShowOperationProperty); }
			set { SetValue(bShowOperationProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether b show second filename.
		/// </summary>
		[ViewModelToModel("FileModel")]
		public bool bShowSecondFilename
		{
			get {return GetValue<bool>(bShowSecondFilenameProperty); }
			set { SetValue(bShowSecondFilenameProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether b show size.
		/// </summary>
		[ViewModelToModel("FileModel")]
		public bool bShowSize
		{
			get {return GetValue<bool>(bShowSizeProperty); }
			set { SetValue(bShowSizeProperty, value); }
		}

		/// <summary>
		/// Gets or sets the current progress.
		/// </summary>
		[ViewModelToModel("FileModel")]
		public int CurrentProgress
		{
			get { return GetValue<int>(CurrentProgressProperty); }
			set { SetValue(CurrentProgressProperty, value); }
		}

		/// <summary>
		/// Gets or sets the operation image.
		/// </summary>
		[ViewModelToModel("FileModel")]
		public Uri OperationImage
		{
			get { return GetValue<Uri>(OperationImageProperty); }
			set { SetValue(OperationImageProperty, value); }
		}


		[ViewModelToModel("FileModel")]
		public Uri ThumbnailImage
		{
			get { return GetValue<Uri>(ThumbnailImageProperty); }
			set { SetValue(ThumbnailImageProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether is transferring.
		/// </summary>
		[ViewModelToModel("FileModel")]
		public bool IsTransferring
		{
			// Reading this property also drives the worker. A change from false to true seen by a
			// read starts the transfer, and a change back to false cancels it. bIsTransferring
			// records the last state acted on, so repeated reads do not start or cancel twice.
			get
			{
				bool b = GetValue<bool>(IsTransferringProperty);
				if (!bIsTransferring)
				{
					if (b)
					{
						bIsTransferring = true;
						OnStartTransfer();
					}
				}
				if (bIsTransferring && !b) // Stop
				{
					bIsTransferring = false;
					OnCancelTransfer();
				}
				
				return b;
			}
			set { SetValue(IsTransferringProperty, value); }
		}

		/// <summary>
		/// Gets or sets the bytes transferred.
		/// </summary>
		[ViewModelToModel("FileModel")]
		public ulong BytesTransferred
		{
			get { return GetValue<ulong>(BytesTransferredProperty); }
			set { SetValue(BytesTransferredProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether local.
		/// </summary>
		[ViewModelToModel("FileModel")]
		public bool IsLocal
		{
			get { return GetValue<bool>(IsLocalProperty); }
			set { SetValue(IsLocalProperty, value); }
		}

		/// <summary>
		/// Gets the title of the view model.
		/// </summary>
		public override string Title
		{
			get { return "View model title"; }
		}



		/// <summary>
		/// Gets the start transfer.
		/// </summary>
		public Command StartTransfer { get; private set; }



		#endregion

		/// <summary>
		/// The on start transfer.
		/// </summary>
		private void OnStartTransfer()
		{
			// RunWorkerAsync throws InvalidOperationException if the worker is still busy, so a
			// new start must come only after the previous run has finished.
			this.bw.RunWorkerAsync();
		}

		/// <summary>
		/// The on cancel transfer.
		/// </summary>
		private void OnCancelTransfer()
		{
			// This only sets the cancellation request. The worker stops only if its work checks
			// CancellationPending, and nothing here waits for it to finish.
			this.bw.CancelAsync();
		}

		/// <summary>
		/// The on progress.
		/// </summary>
		/// <param name="bytesTransferred">
		/// The bytes transferred so far.
		/// </param>
		private void OnProgress(ulong bytesTransferred)
		{
			// The first progress message turns on progress display for this file. Later messages
			// leave the flag as it is.
			if (!this.bDoProgress)
			{
				this.bDoProgress = true;
			}

			ulong progress;
			// Zero size skips the division and shows the file as complete. In that case
			// BytesTransferred is left unchanged.
			if (this.FileSize > 0)
			{
				if (bytesTransferred > this.FileSize)
				{
					bytesTransferred = this.FileSize;
				}
				this.BytesTransferred = bytesTransferred;
				// Integer percentage, truncated toward zero: 250 of 1000 bytes gives 25, and 999
				// of 1000 gives 99, so 100 appears only once every byte is reported. The clamp
				// above keeps the result at most 100, so the cast to int cannot overflow.
				progress = bytesTransferred * 100 / this.FileSize;
				this.CurrentProgress = (int)progress;
			}
			else
			{
				this.CurrentProgress = 100;
			}
			// Pumps pending UI messages before the increment is sent, so the percentage and byte
			// count just set are drawn even while the caller keeps the dispatcher thread busy.
			DoEvents();

			// The overall progress receives only the increment since the previous message. With
			// 300 then 750 bytes reported, it gets 300 and then 450. A count lower than the
			// previous one starts a new transfer, so it is counted from zero.
			if (bytesTransferred < bytesPreviouslyTransferred) bytesPreviouslyTransferred = 0;
			ulong delta = bytesTransferred - bytesPreviouslyTransferred;
			IMessageMediator mediator = this.GetService<IMessageMediator>();
			mediator.SendMessage(delta, "FileProgress");

			// Stored after sending, so each delta is measured from the last reported total.
			bytesPreviouslyTransferred = bytesTransferred;
		}

		/// <summary>
		/// The do events.
		/// </summary>
		[SecurityPermissionAttribute(SecurityAction.Demand, Flags=SecurityPermissionFlag.UnmanagedCode)]  
		public void DoEvents()
		{
			// Create new nested message pump.
			DispatcherFrame nestedFrame = new DispatcherFrame();

			// Dispatch a callback to the current message queue, when getting called,
			// this callback will end the nested message loop.
			// note that the priority of this callback should be lower than the that of UI event messages.
			
			Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
				new DispatcherOperationCallback(ExitFrame),
				nestedFrame);

			// pump the nested message loop, the nested message loop will
			// immediately process the messages left inside the message queue.
			Dispatcher.PushFrame(nestedFrame);
		}

		/// <summary>
		/// Callback to end the message loop
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		public object ExitFrame(object f)
		{
			((DispatcherFrame)f).Continue = false;

			return null;
		}
	}
}
