namespace RalleVan.Views
{
    /// <summary>
    /// The program settings, inside ProgramSettingsDialog. Its view model is a ProgramSettingsViewModel over the ProgramSettingsModel it is given as DataContext.
    /// </summary>
    public partial class ProgramSettingsView : Catel.Windows.Controls.UserControl
    {
        public ProgramSettingsView()
        {
            InitializeComponent();
        }
    }
}
