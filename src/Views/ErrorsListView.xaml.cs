namespace RalleVan.Views
{
    /// <summary>
    /// The files that failed to sync, inside ErrorsListDialog. Its view model is an ErrorsListViewModel over the ErrorsListModel it is given as DataContext; each row is a FileInErrorView.
    /// </summary>
    public partial class ErrorsListView : Catel.Windows.Controls.UserControl
    {
        public ErrorsListView()
        {
            InitializeComponent();
        }
    }
}
