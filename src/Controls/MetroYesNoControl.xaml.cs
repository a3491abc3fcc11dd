namespace RalleVan.Controls
{
    /// <summary>
    /// A question with Yes and No, inside MetroYesNoDialog. Its view model is a
    /// MetroYesNoViewModel over the MetroYesNoModel it is given as DataContext.
    /// </summary>
    public partial class MetroYesNoControl : Catel.Windows.Controls.UserControl
    {
        public MetroYesNoControl()
        {
            InitializeComponent();
        }
    }
}
