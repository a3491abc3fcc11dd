/*
 * Exposes a folder entry's name, size, size text, file text, progress flag, image URI and graphic
 * visibility as properties for binding. Each setter stores its field and raises PropertyChanged
 * with a name that NotifyPropertyChanged extracts from a lambda.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;

namespace RalleVan.Controls
{
    public partial class FolderDisplayControl : UserControl, INotifyPropertyChanged
    {
        String _folderName;
        /// <summary>
        /// The size is unsigned 64-bit, so it cannot be negative. SizeInfo is a separate string and
        /// is not derived from it here.
        /// </summary>
        UInt64 _folderSize;
        String _sizeInfo;
        Boolean _bDoProgress;
        /// <summary>
        /// Typed as Visibility so a binding can apply it directly. If never set, it holds the
        /// enum's default value, Visibility.Visible.
        /// </summary>
        Visibility _showGraphic ;
        System.Uri _imageUri;
        String _filesInfo;

        public FolderDisplayControl()
        {
            this.InitializeComponent();
        }

        public String FolderName
        {
           get { return _folderName;}
           set {_folderName = value;  NotifyPropertyChanged(() => FolderName);}
        }
        public UInt64 FolderSize
        {
            get { return _folderSize; }
            set { _folderSize = value; NotifyPropertyChanged(() => FolderSize); }
        }
        public String SizeInfo 
        {
            get { return _sizeInfo; }
            set { _sizeInfo = value; NotifyPropertyChanged(() => SizeInfo); }
        }

        public Boolean bDoProgress
        {
            get { return _bDoProgress; }
            set { _bDoProgress = value; NotifyPropertyChanged(() => bDoProgress); }
        }
        public Visibility ShowGraphic
        {
            get { return _showGraphic; }
            set { _showGraphic = value; NotifyPropertyChanged(() => ShowGraphic); }
        }
        public System.Uri ImageUri
        {
            get { return _imageUri; }
            set { _imageUri = value; NotifyPropertyChanged(() => ImageUri); }
        }
        public String FilesInfo
        {
            get { return _filesInfo; }
            set { _filesInfo = value; NotifyPropertyChanged(() => FilesInfo); }
        }
        public void NotifyPropertyChanged<TProperty>(System.Linq.Expressions.Expression<Func<TProperty>> property)
        {
            // Resolves the member name from the lambda body, unwrapping a UnaryExpression such as
            // a Convert first. For () => ShowGraphic, the raised name is "ShowGraphic". A body
            // that is not a member access throws InvalidCastException.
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
            // The handler is read once into a local, so removing the last subscriber after the
            // null check cannot cause a NullReferenceException.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
