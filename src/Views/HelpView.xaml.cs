namespace RalleVan.Views
{
    /// <summary>
    /// Version, serial numbers, links and the update check, inside HelpDialog. Its view model is a HelpViewModel of its own, since the dialog has no model.
    /// </summary>
    public partial class HelpView : Catel.Windows.Controls.UserControl
    {
        public HelpView()
        {
            InitializeComponent();
        }
    }
}
