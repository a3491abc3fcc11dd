/*
 * Holds the display state of one file entry (names, path, size, progress, flags and image URIs) as
 * bindable properties. Each setter stores its field and then raises PropertyChanged, with the
 * property's name taken from a lambda by NotifyPropertyChanged. IsTransferring drives a
 * BackgroundWorker: the setter only records the request, and the next read of the getter starts or
 * cancels the worker to match it.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace RalleVan.Controls
{
    public partial class FileProgressControl : UserControl, INotifyPropertyChanged
    {
        private String fileName ;
        private UInt64 fileSize ;
        private String sizeInfo ;
        private String secondFileName ;
        private String filePath ;
        private Boolean _bDoProgress ;
        private Boolean _bShowOperation ;
        private Boolean _bShowSecondFilename ;
        private Boolean _bShowSize ;
        private Int32 currentProgress ;
        /// <summary>
        /// isTransferring records whether the worker has been started. transferRequested holds the
        /// last value written to IsTransferring, and the getter compares the two.
        /// </summary>
        private bool isTransferring ;
        private bool transferRequested ;
        /// <summary>
        /// Cancellation must be enabled here, because CancelAsync on a worker without
        /// WorkerSupportsCancellation throws InvalidOperationException.
        /// </summary>
        private readonly BackgroundWorker bw = new BackgroundWorker { WorkerSupportsCancellation = true };
        private System.Uri operationImage ;
        private System.Uri thumbnailImage ;
        private bool bIsLocal = false ;

        public FileProgressControl()
        {
            this.InitializeComponent();
        }

        public String FileName 
        {
           get { return fileName;}
           set {fileName = value;  NotifyPropertyChanged(() => FileName);}
        }
        public UInt64 FileSize
        {
            get { return fileSize; }
            set { fileSize = value; NotifyPropertyChanged(() => FileSize); }
        }
        public String SizeInfo 
        {
            get { return sizeInfo; }
            set { sizeInfo = value; NotifyPropertyChanged(() => SizeInfo); }
        }
        public String SecondFileName
        {
            get { return secondFileName; }
            set { secondFileName = value; NotifyPropertyChanged(() => SecondFileName); }
        }
        public String FilePath
        {
            get { return filePath; }
            set { filePath = value; NotifyPropertyChanged(() => FilePath); }
        }

        public Boolean bDoProgress
        {
            get { return _bDoProgress; }
            set { _bDoProgress = value; NotifyPropertyChanged(() => bDoProgress); }
        }
        public Boolean bShowOperation
        {
            get { return _bShowOperation; }
            set { _bShowOperation = value; NotifyPropertyChanged(() => bShowOperation); }
        }
        public Boolean bShowSecondFilename
        {
            get { return _bShowSecondFilename; }
            set { _bShowSecondFilename = value; NotifyPropertyChanged(() => bShowSecondFilename); }
        }
        public Boolean bShowSize
        {
            get { return _bShowSize; }
            set { _bShowSize = value; NotifyPropertyChanged(() => bShowSize); }
        }
        public Int32 CurrentProgress
        {
            get { return currentProgress; }
            set { currentProgress = value; NotifyPropertyChanged(() => CurrentProgress); }
        }
        public System.Uri OperationImage
        {
            get { return operationImage; }
            set { operationImage = value; NotifyPropertyChanged(() => OperationImage); }
        }
        public System.Uri ThumbnailImage
        {
            get { return thumbnailImage; }
            set { thumbnailImage = value; NotifyPropertyChanged(() => ThumbnailImage); }
        }
        public Boolean IsLocal
        {
            get { return bIsLocal; }
            set { bIsLocal = value; NotifyPropertyChanged(() => IsLocal); }
        }
        
        public bool IsTransferring
        {
            get
            {
                // Reading the property is what applies a pending request. If true was written
                // while no transfer was running, this read calls RunWorkerAsync; if false was
                // written while one was running, it calls CancelAsync. Writing alone starts or
                // stops nothing.
                bool current = transferRequested;
                // The flag is flipped together with the call, so only the false-to-true transition
                // starts the worker. Repeated reads with the request still true do not call
                // RunWorkerAsync again, which would throw while the worker is busy.
                if (!this.isTransferring && current)
                {
                    isTransferring = true;
                    this.OnStartTransfer();
                }
                if (isTransferring && !current)
                {
                    isTransferring = false;
                    this.OnCancelTransfer();
                }
                // Returns the requested state, not whether the worker is still running.
                return current;
            }
            set
            {
                transferRequested = value;
            }
        }
        private void OnStartTransfer()
        {
            bw.RunWorkerAsync();
        }

        private void OnCancelTransfer()
        {
            bw.CancelAsync();
        }

        public void NotifyPropertyChanged<TProperty>(System.Linq.Expressions.Expression<Func<TProperty>> property)
        {
            // Gets the name of the member the lambda reads, so () => FileName yields "FileName".
            // When a conversion wraps the access, the body is a UnaryExpression and the member is
            // its operand. Any other body makes the cast throw InvalidCastException.
            var lambda = (System.Linq.Expressions.LambdaExpression)property;
            System.Linq.Expressions.MemberExpression memberExpression;

            if (lambda.Body is System.Linq.Expressions.UnaryExpression)
            {
                var unaryExpression = (System.Linq.Expressions.UnaryExpression)lambda.Body;
                memberExpression = (System.Linq.Expressions.MemberExpression)unaryExpression.Operand;
            }
            else
            {
                memberExpression = (System.Linq.Expressions.MemberExpression)lambda.Body;
            }

            OnPropertyChanged(memberExpression.Member.Name);
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // delegate, even if the last handler is removed in between.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
