using System;
using System.ComponentModel;
using System.Windows;
using Catel.IoC;
using Catel.Messaging;
using Catel.MVVM.Services;
using RalleVan.Models;
using RalleVan.Localization;
using MahApps.Metro.Controls;

namespace RalleVan.Views
{
    public partial class SecuritySettingsDialog : MetroWindow
    {
        /// <summary>
        /// No Owner is set here, so OnActivated positions the dialog only if the caller assigns
        /// one.
        /// </summary>
        public SecuritySettingsDialog()
        {
            InitializeComponent();

            var serviceLocator = ServiceLocator.Default;
            var messageMediator = serviceLocator.ResolveType<IMessageMediator>();
            // Unregister before Register keeps one subscription per instance to
            // "SettingsComplete".
            messageMediator.Unregister<int>(this, OnComplete, "SettingsComplete");
            messageMediator.Register<int>(this, OnComplete, "SettingsComplete");
            Closed += (sender, e) => messageMediator.Unregister<int>(this, OnComplete, "SettingsComplete");
        }

        /// <summary>
        ///  This routine is called when the Complete flag gets set to true.
        ///  This is the AFTER the code in the dialog viewmodel has been called.
        ///  We need to check the result flag from the viewmodel and pass it on to
        ///  the dialog.
        ///  
        ///  If the viewmodel throws an exception.  We need to cancel the dialog
        ///  so it doesn't close.  We need to catch the dialogexception that gets thrown
        ///  in thie case.
        /// </summary>
        /// <param name="completeCode"></param>
        private void OnComplete(int completeCode)
        {
            // check to see if it has already been set.  
            if (DialogResult == true)
            {
                // Already true: close directly. Either path raises Closing, which runs the user
                // check in OnClosing.
                this.Close();
            }
            else
            {
                // try/catch not needed for setting result.
                DialogResult = true;
            }
        }

        /// <summary>
        /// Position the dialog properly on activation.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnActivated(EventArgs e)
        {
            // position
            if (Owner != null)
            {
                if (Owner.WindowState == WindowState.Maximized)
                {
                    this.Left = 0;
                    // 200 is taken as the dialog's height. A 600-high owner gives Top = 200.
                    this.Top = (Owner.ActualHeight - 200) / 2;
                    this.Width = Owner.ActualWidth;
                }
                else
                {
                    this.Left = Owner.Left + 1;
                    this.Top = Owner.Top + ((Owner.Height - 200) / 2);
                    this.Width = Owner.Width - 2;
                }
            }

            base.OnActivated(e);
        }

        /// <summary>
        /// mostly to signal that the apply button was tapped ie closing is ok.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            // The user list is read again on every close attempt, however the close was started.
            var userList = App.Singleton.Ultrasynclib.GetUserList();

            // The result stays true unless the no-users prompt below is answered with false.
            DialogResult = true;

            // The confirmation is asked only when no users are configured.
            if (userList.numberOfUsers == 0)
            {
                var model = new MetroYesNoModel();
                model.MessageBoxTitle = LanguageDictionary.Current.Translate<string>("185");
                model.MessageBoxMessage = LanguageDictionary.Current.Translate<string>("188");

                var yesNoViewModel = new ViewModels.MetroYesNoDialogViewModel(model);
                var serviceLocator = ServiceLocator.Default;
                var uiVisualizerService = serviceLocator.ResolveType<IUIVisualizerService>();

                // ShowDialog blocks until the prompt closes, so Answer is read after the user
                // replies.
                uiVisualizerService.ShowDialog(yesNoViewModel);

                // A false answer cancels the close and resets the result, so the settings window
                // stays open.
                if (model.Answer == false)
                {
                    DialogResult = false;
                    e.Cancel = true;
                }
            }
        }
    }
}
