using System.Windows;
using System.Windows.Controls;
using RalleVan.ViewModels;

namespace RalleVan.Controls
{
    /// <summary>
    /// The login to a device, inside AuthenticationDialog. Its view model is an
    /// AuthenticateViewModel over the AuthenticateModel it is given as DataContext.
    /// </summary>
    public partial class AuthenticateControl : Catel.Windows.Controls.UserControl
    {
        public AuthenticateControl()
        {
            InitializeComponent();
        }

        /// <summary>A PasswordBox cannot be bound, so each change is copied to the view model.</summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((AuthenticateViewModel)ViewModel).Password = ((PasswordBox)sender).Password;
        }
    }
}
