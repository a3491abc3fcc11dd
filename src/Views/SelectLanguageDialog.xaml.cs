using System;
using System.Windows;
using Catel.IoC;
using Catel.Messaging;
using MahApps.Metro.Controls;

namespace RalleVan.Views
{
    /// <summary>
    /// Interaction logic for SelectLanguageDialog.xaml.
    /// </summary>
    public partial class SelectLanguageDialog : MetroWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectLanguageDialog" /> class.
        /// </summary>
        public SelectLanguageDialog()
        {
            // No Owner is set here, so positioning depends on the caller assigning one.
            InitializeComponent();

            var serviceLocator = ServiceLocator.Default;
            var messageMediator = serviceLocator.ResolveType<IMessageMediator>();
            // Unregister before Register keeps one subscription per instance to
            // "SelectLanguagesComplete".
            messageMediator.Unregister<int>(this, OnComplete, "SelectLanguagesComplete");
            messageMediator.Register<int>(this, OnComplete, "SelectLanguagesComplete");
            Closed += (sender, e) => messageMediator.Unregister<int>(this, OnComplete, "SelectLanguagesComplete");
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
                // When the result is already true, the window is closed directly instead of
                // assigning it again.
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
            // OnActivated runs on every activation, so the dialog is placed again each time it
            // regains focus.
            if (Owner != null)
            {
                // position
                if (Owner.WindowState == WindowState.Maximized)
                {
                    this.Left = 0;
                    // 200 is taken as the dialog's height. A 1000-high owner gives Top = (1000 -
                    // 200) / 2 = 400.
                    this.Top = (Owner.ActualHeight - 200) / 2;
                    this.Width = Owner.ActualWidth;
                }
                else
                {
                    // The dialog is inset one pixel on each side of the owner, with Left + 1 and
                    // Width - 2.
                    this.Left = Owner.Left + 1;
                    this.Top = Owner.Top + ((Owner.Height - 200) / 2);
                    this.Width = Owner.Width - 2;
                }
            }

            base.OnActivated(e);
        }
    }
}
