/*
 * Shows an errors list dialog that closes as accepted when an integer message tagged for its
 * completion arrives through the Catel message mediator. The registration is removed when the
 * window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;



using RalleVan.Controls;


using Catel;
using Catel.IoC;
using Catel.Services;
using Catel.Messaging;

using MahApps.Metro.Controls;



namespace RalleVan.Views
{
    /// <summary>
    /// Interaction logic for ErrorsListDialog.xaml
    /// </summary>
    public partial class ErrorsListDialog : MetroWindow
    {



        public ErrorsListDialog()
        {
            InitializeComponent();

            var serviceLocator = ServiceLocator.Default;
            var messageMediator = serviceLocator.ResolveType<IMessageMediator>();
            messageMediator.Unregister<int>(this, OnComplete, "ErrorsListDialogComplete");
            messageMediator.Register<int>(this, OnComplete, "ErrorsListDialogComplete");
            Closed += (sender, e) => messageMediator.Unregister<int>(this, OnComplete, "ErrorsListDialogComplete");

        }


        private void OnComplete(int completeCode)
        {
            
            // A dialog that already holds a true result is closed directly; otherwise, setting the
            // result to true accepts it.
            if (this.DialogResult.GetValueOrDefault() && this.DialogResult.HasValue)
            {
                this.Close();
            }
            else
            {
                this.DialogResult = true;
            }
        }





        protected override void OnActivated(EventArgs e)
        {

            // The constructor sets no owner, so the window is positioned only when the caller
            // assigns one before showing the dialog.
            if (Owner != null)
            {
                if (Owner.WindowState == WindowState.Maximized)
                {
                    this.Left = 0;
                    // Example: a maximized owner with ActualHeight 900 gives Top 250, and the
                    // window spans the full owner width from Left 0.
                    this.Top = (Owner.ActualHeight - 400) / 2;
                    this.Width = Owner.ActualWidth;
                }
                else
                {
                    this.Left = Owner.Left + 1;
                    this.Top = Owner.Top + (Owner.Height - 400) / 2;
                    this.Width = Owner.Width - 2;
                }
            }

            base.OnActivated(e);
        }

    }
}
