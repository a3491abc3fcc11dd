/*
 * Shows a message dialog owned by the main window that closes as accepted when an integer message
 * tagged for message completion arrives through the Catel message mediator. If the result cannot
 * be set, it falls back to a plain close. On activation it fits itself to the owner, or closes if
 * a non-maximized owner is not visible.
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
    /// Interaction logic for MetroMessageBoxDialog.xaml
    /// </summary>
    public partial class MetroMessageBoxDialog : MetroWindow
    {
        

        public MetroMessageBoxDialog()
        {
            InitializeComponent();

            var serviceLocator = ServiceLocator.Default;
            var messageMediator = serviceLocator.ResolveType<IMessageMediator>();
            messageMediator.Unregister<int>(this, OnComplete, "MessageComplete");
            messageMediator.Register<int>(this, OnComplete, "MessageComplete");
            Closed += (sender, e) => messageMediator.Unregister<int>(this, OnComplete, "MessageComplete");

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
                try
                {
                    // WPF throws when DialogResult is set on a window not shown with ShowDialog,
                    // so the catch closes the window plainly instead.
                    this.DialogResult = true;
                }
                catch
                {
                    this.Close();
                }
            }

            
        }

        

        protected override void OnActivated(EventArgs e)
        {
            
            if (Owner != null)
            {
                if (Owner.WindowState == WindowState.Maximized)
                {
                    this.Left = 0;
                    this.Top = (Owner.ActualHeight - 200) / 2;
                    this.Width = Owner.ActualWidth;
                }
                else
                {
                    // When the owner is not visible, the dialog closes instead of positioning
                    // itself; a maximized owner skips this check.
                    if (Owner.IsVisible)
                    {
                        this.Left = Owner.Left + 1;
                        this.Top = Owner.Top + (Owner.Height - 200) / 2;
                        this.Width = Owner.Width - 2;
                    }
                    else
                    {
                        this.Close();
                    }
                }
            }
            
            base.OnActivated(e);
        }

    }
}
