using System;
using System.Windows;
using Catel.IoC;
using Catel.Messaging;
using RalleVan.Controls;
using MahApps.Metro.Controls;

namespace RalleVan.Views
{
    /// <summary>
    /// Interaction logic for MetroYesNoDialog.xaml.
    /// </summary>
    public partial class MetroYesNoDialog : MetroWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MetroYesNoDialog" /> class.
        /// </summary>
        public MetroYesNoDialog()
        {
            // required to initialize visual components

            InitializeComponent();

            // Unregister before Register keeps this instance subscribed only once to the
            // "YesNoComplete" tag. Every int message sent with that tag reaches all open
            // instances.
            var serviceLocator = ServiceLocator.Default;
            var messageMediator = serviceLocator.ResolveType<IMessageMediator>();
            messageMediator.Unregister<int>(this, OnComplete, "YesNoComplete");
            messageMediator.Register<int>(this, OnComplete, "YesNoComplete");
            Closed += (sender, e) => messageMediator.Unregister<int>(this, OnComplete, "YesNoComplete");

            // Without an owner, OnActivated skips positioning. If there is no main window yet,
            // Owner stays null.
            Owner = System.Windows.Application.Current.MainWindow;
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
            if (this.DialogResult == true)
            {
                // A result that is already true is not assigned again; the window is closed
                // directly.
                this.Close();
                return;
            }
            else
            {
                try
                {
                    DialogResult = true;
                }
                catch
                {
                    // WPF throws when DialogResult is set on a window not opened with ShowDialog,
                    // so such a window is closed instead.
                    this.Close();
                }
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
                    // 200 is taken as the dialog's height. An 800-high owner gives Top = (800 -
                    // 200) / 2 = 300.
                    this.Top = (Owner.ActualHeight - 200) / 2;
                    this.Width = Owner.ActualWidth;
                }
                else
                {
                    if (Owner.IsVisible == true)
                    {
                        // One-pixel inset on each side. An owner at Left 100 with Width 1000 gives
                        // Left 101 and Width 998.
                        this.Left = Owner.Left + 1;
                        this.Top = Owner.Top + ((Owner.Height - 200) / 2);
                        this.Width = Owner.Width - 2;
                    }
                    else
                    {
                        // This runs on every activation, and a hidden owner closes the dialog
                        // instead of placing it.
                        this.Close();
                    }
                }
            }

            base.OnActivated(e);
        }
    }
}
