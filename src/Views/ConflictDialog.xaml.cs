/*
 * Shows a conflict dialog owned by the main window. It closes as accepted when an integer message
 * tagged for conflict completion arrives through the Catel message mediator. The registration is
 * removed when the window closes, and each activation fits the window to the owner's width and
 * centres it vertically.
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
    /// Interaction logic for ConflictDialog.xaml
    /// </summary>
    public partial class ConflictDialog : MetroWindow
    {
        
        


        public ConflictDialog()
        {
            this.Owner = Application.Current.MainWindow;
            InitializeComponent();

            var serviceLocator = ServiceLocator.Default;
            var messageMediator = serviceLocator.ResolveType<IMessageMediator>();
            // Removing any earlier registration first keeps this handler registered at most once
            // under the tag.
            messageMediator.Unregister<int>(this, OnComplete, "ConflictDialogComplete");
            messageMediator.Register<int>(this, OnComplete, "ConflictDialogComplete");
            Closed += (sender, e) => messageMediator.Unregister<int>(this, OnComplete, "ConflictDialogComplete");

            this.Owner = Application.Current.MainWindow;
        }
        

        private void OnComplete(int completeCode)
        {
            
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
            
            if (Owner != null)
            {
                if (Owner.WindowState == WindowState.Maximized)
                {
                    this.Left = 0;
                    this.Top = (Owner.ActualHeight - 400) / 2;
                    this.Width = Owner.ActualWidth;
                }
                else
                {
                    this.Left = Owner.Left + 1;
                    // Example: an owner at Top 100 with Height 800 gives Top 100 + (800 - 400) / 2
                    // = 300, which centres a band 400 high. Left and Width inset the window by one
                    // unit on each side of the owner.
                    this.Top = Owner.Top + (Owner.Height - 400) / 2;
                    this.Width = Owner.Width - 2;
                }
            }
            
            base.OnActivated(e);
        }
        
    }
}
