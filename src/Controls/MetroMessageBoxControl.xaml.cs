namespace RalleVan.Controls
{
    /// <summary>
    /// A message with an OK button, inside MetroMessageBoxDialog. Its view model is a
    /// MetroMessageBoxViewModel over the MetroMessageBoxModel it is given as DataContext.
    /// </summary>
    public partial class MetroMessageBoxControl : Catel.Windows.Controls.UserControl
    {
        public MetroMessageBoxControl()
        {
            InitializeComponent();
        }
    }
}
