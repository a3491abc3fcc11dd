namespace RalleVan.Views
{
    /// <summary>
    /// Registration or trial, inside RegistrationDialog. Its view model is a RegistrationViewModel over the RegistrationModel it is given as DataContext.
    /// </summary>
    public partial class RegistrationView : Catel.Windows.Controls.UserControl
    {
        public RegistrationView()
        {
            InitializeComponent();
        }
    }
}
