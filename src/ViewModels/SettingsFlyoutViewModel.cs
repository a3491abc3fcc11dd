using Catel.Data;
using Catel.MVVM;
using Catel.Messaging;
using Catel.MVVM.Services;
using RalleVan.Models;

namespace RalleVan.ViewModels
{
	/// <summary>
	/// SettingsFlyout view model.
	/// </summary>
	public class SettingsFlyoutViewModel : ViewModelBase
	{
        #region Constructors
        public SettingsFlyoutViewModel()
            : base(true)
        {
            LanguageFlyout = new Command(OnLanguageFlyoutExecute);
            DoSecuritySettings = new Command(OnDoSecuritySettingsExecute);
            DoProgramSettings = new Command(OnDoProgramSettingsExecute);
        }
        #endregion

		#region Properties
		
		public override string Title { get { return "Settings"; } }

		/// <summary>
		/// Gets or sets the property value.
		/// </summary>
        [Model]
        public SettingsFlyoutModel SettingsFlyoutModel
        {
            get { return GetValue<SettingsFlyoutModel>(SettingsFlyoutModelProperty); }
            private set { SetValue(SettingsFlyoutModelProperty, value); }
        }

        public static readonly PropertyData SettingsFlyoutModelProperty = RegisterProperty("SettingsFlyoutModel", typeof(SettingsFlyoutModel));

		#endregion

        #region Commands

        /// <summary>
        /// Gets the LanguageFlyout command.
        /// </summary>
        public Command LanguageFlyout { get; private set; }

        /// <summary>
        /// Method to invoke when the LanguageFlyout command is executed.
        /// </summary>
        private void OnLanguageFlyoutExecute()
        {
            var l = new SelectLanguageDialogViewModel();
            var dialogservice = this.GetService<IUIVisualizerService>();
            dialogservice.ShowDialog(l);
        }
        #endregion

        #region Commands

        /// <summary>
        /// Gets the DoSecuritySettings command.
        /// </summary>
        public Command DoSecuritySettings { get; private set; }

        /// <summary>
        /// Method to invoke when the DoSecuritySettings command is executed.
        /// </summary>
        private void OnDoSecuritySettingsExecute()
        {
            var l = new SecuritySettingsDialogViewModel();
            var dialogservice = this.GetService<IUIVisualizerService>();
            dialogservice.ShowDialog(l);
        }
        #endregion

        #region Commands
        /// <summary>
        /// Gets the DoProgramSettings command.
        /// </summary>
        public Command DoProgramSettings { get; private set; }

        /// <summary>
        /// Method to invoke when the DoProgramSettings command is executed.
        /// </summary>
        private void OnDoProgramSettingsExecute()
        {
            // The dialog edits a fresh model, and nothing is applied unless the dialog sets
            // SaveSettings.
            var m = new ProgramSettingsModel();
            // The stored flag is negative (NoSSL) while the dialog works with a positive one, so
            // the value is inverted going in and again coming out.
            m.SslEnabled = !App.Singleton.NoSSL;
            m.SaveSettings = false;

            var l = new ProgramSettingsDialogViewModel(m);
            var dialogservice = this.GetService<IUIVisualizerService>();
            dialogservice.ShowDialog(l);

            // ShowDialog blocks, so this runs only after the dialog has closed.
            if(m.SaveSettings)
            {
                App.Singleton.NoSSL = !m.SslEnabled;
                // Only the in-memory settings value is changed here; nothing in this method saves
                // it to disk.
                Properties.Settings.Default.NoSSL = !m.SslEnabled;
            }
        }
        #endregion

    }
}
