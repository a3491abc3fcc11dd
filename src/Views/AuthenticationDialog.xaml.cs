/*
 * Shows an authentication dialog that closes as accepted when an integer message tagged for
 * authentication completion arrives through the Catel message mediator. Any other close records a
 * false result. The handler is unregistered after the window closes, and each activation fits the
 * window to its owner's width.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;



using RalleVan.Controls;



using Microsoft.Win32;
using MahApps.Metro.Controls;


using Catel;
using Catel.IoC;
using Catel.Services;
using Catel.Messaging;





namespace RalleVan.Views
{
    /// <summary>
    /// Interaction logic for AuthenticationDialog.xaml
    /// </summary>
    public partial class AuthenticationDialog : MetroWindow
    {
        
        
        /// <summary>
        /// Only a completion message sets this; the Closing handler reads it to tell an accepted
        /// close from a cancelled one.
        /// </summary>
        bool isOK = false;


        public AuthenticationDialog()
        {
            InitializeComponent();

            var serviceLocator = ServiceLocator.Default;
            var messageMediator = serviceLocator.ResolveType<IMessageMediator>();
            messageMediator.Unregister<int>(this, OnComplete, "AuthenticationComplete");
            messageMediator.Register<int>(this, OnComplete, "AuthenticationComplete");



        }

        private void OnComplete(int completeCode)
        {
            // An existing true result means the dialog is already accepted, so it is just closed.
            // Otherwise, setting DialogResult to true records acceptance and closes a window shown
            // with ShowDialog.
            if (this.DialogResult.GetValueOrDefault() && this.DialogResult.HasValue)
            {
                this.Close();
            }
            else
            {
                isOK = true;
               
                this.DialogResult = true;
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            
            if (Owner != null)
            {
                if (Owner.WindowState == WindowState.Maximized)
                {
                    this.Left = 0;
                    // Example: a maximized owner with ActualHeight 1000 gives Top (1000 - 200) / 2
                    // = 400, which centres a band 200 high.
                    this.Top = (Owner.ActualHeight - 200) / 2;
                    this.Width = Owner.ActualWidth ;
                }
                else
                {
                    this.Left = Owner.Left + 1;
                    this.Top = Owner.Top + (Owner.Height - 200) / 2;
                    this.Width = Owner.Width - 2;
                }
            }
            base.OnActivated(e);
        }

        private void MetroWindow_Closed(object sender, EventArgs e)
        {
            ServiceLocator.Default.ResolveType<IMessageMediator>().Unregister<int>(this, OnComplete, "AuthenticationComplete");
        }

        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!isOK )
                this.DialogResult = false;
        }
        
    }
}
