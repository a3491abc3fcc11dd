namespace RalleVan.Controls
{
    /// <summary>
    /// The sync summary, inside SyncCompleteDialog. Its view model is a SyncCompleteViewModel
    /// over the SyncCompleteModel it is given as DataContext.
    /// </summary>
    public partial class SyncCompleteControl : Catel.Windows.Controls.UserControl
    {
        public SyncCompleteControl()
        {
            InitializeComponent();
        }
    }
}
