/*
 * Code-behind for the settings flyout; its constructor only loads the XAML-defined interface
 * through InitializeComponent.
 */
namespace RalleVan.Elretra {
    using System.Windows;

    /// <summary>
    /// Interaction logic for SettingsFlyoutView.xaml
    /// </summary>
    public partial class SettingsFlyoutView {
        #region Constructors and Destructors

        public SettingsFlyoutView() {
            this.InitializeComponent();
        }

        #endregion
    }
}
