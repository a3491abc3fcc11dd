using System.Windows;
using RalleVan.ViewModels;

namespace RalleVan.Views
{
    /// <summary>
    /// The user that other devices log in with, inside SecuritySettingsDialog. Its view model is a
    /// SecuritySettingsViewModel of its own, since the dialog has no model.
    /// </summary>
    public partial class SecuritySettingsView : Catel.Windows.Controls.UserControl
    {
        public SecuritySettingsView()
        {
            InitializeComponent();
        }

        /// <summary>A PasswordBox cannot be bound, so both boxes are copied to the view model.</summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var viewModel = (SecuritySettingsViewModel)ViewModel;
            viewModel.Password = password.Password;
            viewModel.ReEnteredPassword = reEnteredPassword.Password;
        }
    }
}
