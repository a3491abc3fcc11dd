/*
 * Turns a left-button release on a device view into the page view model's Device2Selected command,
 * passing that view's device model. A double click only sets a flag, so the release that ends it
 * is skipped instead of selecting again.
 */
namespace RalleVan.Views {
    #region

    using System.Windows.Input;

    using Catel.Windows.Controls;

    using RalleVan.Controls;
    using RalleVan.Models;
    using RalleVan.ViewModels;

    #endregion

    /// <summary>
    /// Interaction logic for DevicePage.xaml
    /// </summary>
    public partial class DevicePage : UserControl {
        #region Fields

        /// <summary>
        /// Set by a double click; the next release clears it and returns early.
        /// </summary>
        private bool _doubleClicked;

        #endregion

        #region Constructors and Destructors

        public DevicePage() {
            this.InitializeComponent();
        }

        #endregion

        #region Methods

        private void MyDeviceView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (this._doubleClicked) {
                this._doubleClicked = false;
                return;
            }
            // Any failed cast or null device ends the chain with no command run.
            var vM = this.DataContext as DevicePageViewModel;
            if (vM != null) {
                var device = sender as MyDeviceView;
                if (device != null) {
                    var model = device.ViewModel as MyDeviceViewModel;
                    if (model != null) {
                        MyDeviceModel dm = model.MyDevice;
                        if (dm != null) {
                            vM.Device2Selected.Execute(dm);
                        }
                    }
                }
            }
            // Handled even when nothing ran, so the release stops bubbling.
            e.Handled = true;
        }

        private void MyDeviceView_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            this._doubleClicked = true;
            e.Handled = true;
        }

        private void OnItemClicked(object sender, System.Windows.RoutedEventArgs e) {
            // Left unhandled so the click keeps routing upward.
            e.Handled = false;
        }

        #endregion
    }
}
