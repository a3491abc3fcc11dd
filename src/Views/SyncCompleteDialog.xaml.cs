using System;
using System.Windows;
using Catel.IoC;
using Catel.Messaging;
using RalleVan.Controls;
using MahApps.Metro.Controls;

namespace RalleVan.Views
{
    /// <summary>
    /// Interaction logic for SyncCompleteDialog.xaml.
    /// </summary>
    public partial class SyncCompleteDialog : MetroWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SyncCompleteDialog" /> class.
        /// </summary>
        public SyncCompleteDialog()
        {
            // required to initialize visual components

            InitializeComponent();

            // Unregister before Register keeps one subscription per instance to
            // "SyncDialogComplete".
            var serviceLocator = ServiceLocator.Default;
            var messageMediator = serviceLocator.ResolveType<IMessageMediator>();
            messageMediator.Unregister<int>(this, OnComplete, "SyncDialogComplete");
            messageMediator.Register<int>(this, OnComplete, "SyncDialogComplete");
            Closed += (sender, e) => messageMediator.Unregister<int>(this, OnComplete, "SyncDialogComplete");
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
                // When the result is already true, the window is closed directly instead of
                // assigning it again.
                this.Close();
            }
            else
            {
                // try/catch not needed for setting result.  the dialog will close.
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
                // No Owner is set in the constructor, so this runs only if the caller assigns one.
                if (Owner.WindowState == WindowState.Maximized)
                {
                    this.Left = 0;
                    // 200 is taken as the dialog's height. A 800-high owner gives Top = (800 -
                    // 200) / 2 = 300.
                    this.Top = (Owner.ActualHeight - 200) / 2;
                    this.Width = Owner.ActualWidth;
                }
                else
                {
                    // The dialog spans the owner's width inset one pixel on each side.
                    this.Left = Owner.Left + 1;
                    this.Top = Owner.Top + ((Owner.Height - 200) / 2);
                    this.Width = Owner.Width - 2;
                }
            }

            base.OnActivated(e);
        }
    }
}
