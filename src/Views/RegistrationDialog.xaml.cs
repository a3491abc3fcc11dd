using System;
using System.Windows;
using Catel.IoC;
using Catel.Messaging;
using MahApps.Metro.Controls;

namespace RalleVan.Views
{
    /// <summary>
    /// Interaction logic for RegistrationDialog.xaml.
    /// </summary>
    public partial class RegistrationDialog : MetroWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationDialog" /> class.
        /// </summary>
        public RegistrationDialog()
        {
            // required to initialize visual components
            InitializeComponent();
            
            // Unregister before Register keeps one subscription per instance to
            // "RegistrationComplete".
            var serviceLocator = ServiceLocator.Default;
            var messageMediator = serviceLocator.ResolveType<IMessageMediator>();
            messageMediator.Unregister<int>(this, OnComplete, "RegistrationComplete");
            messageMediator.Register<int>(this, OnComplete, "RegistrationComplete");
            Closed += (sender, e) => messageMediator.Unregister<int>(this, OnComplete, "RegistrationComplete");

            // Owner is assigned here so that OnActivated can centre the dialog on the main window.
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
            if (DialogResult == true)
            {
                // When the result is already true, the message is ignored and the window is not
                // closed here.
                return;
            }
 
            // On a modal window this closes it, and ShowDialog returns true.
            DialogResult = true;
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
                    // 300 is taken as the dialog's height. A 700-high owner gives Top = (700 -
                    // 300) / 2 = 200.
                    this.Top = (Owner.ActualHeight - 300) / 2;
                    this.Width = Owner.ActualWidth;
                }
                else
                {
                    // Inset one pixel on each side: owner Left 50 with Width 800 gives Left 51 and
                    // Width 798.
                    this.Left = Owner.Left + 1;
                    this.Top = Owner.Top + ((Owner.Height - 300) / 2);
                    this.Width = Owner.Width - 2;
                }
            }

            base.OnActivated(e);
        }
    }
}
