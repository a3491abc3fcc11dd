namespace RalleVan.Views
{
    /// <summary>
    /// One row of ErrorsListView. Its view model is a FileInErrorViewModel over the FileInErrorModel it is given as DataContext.
    /// </summary>
    public partial class FileInErrorView : Catel.Windows.Controls.UserControl
    {
        public FileInErrorView()
        {
            InitializeComponent();
        }
    }
}
