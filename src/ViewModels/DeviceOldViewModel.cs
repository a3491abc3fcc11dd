using RalleVan.Models;

namespace RalleVan.ViewModels
{
    using System.Windows;
    using System.Windows.Threading;

    using Catel.MVVM;

    using RalleVan.Localization;
    using RalleVan.Properties;

    /// <summary>
    /// DeviceView viewmodel.
    /// </summary>
    public class DeviceOldViewModel : ViewModelBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceOldViewModel"/> class.
        /// </summary>
        public DeviceOldViewModel()
        {
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the title of the view model.
        /// </summary>
        /// <value>The title.</value>
        public override string Title { get { return "View model title"; } }
        #endregion
    }
}
