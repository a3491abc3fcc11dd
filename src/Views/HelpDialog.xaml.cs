/*
 * Shows a help dialog owned by the main window that closes as accepted when an integer message
 * tagged for help completion arrives through the Catel message mediator. Before it changes the
 * dialog result, the handler runs the dispatcher's pending work through a nested frame. The
 * registration is removed when the window closes.
 */
using System;
using System.Collections.Generic;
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
    /// Interaction logic for HelpDialog.xaml
    /// </summary>
    public partial class HelpDialog : MetroWindow
    {
        
        
        




        public HelpDialog()
        {
            InitializeComponent();

            var serviceLocator = ServiceLocator.Default;
            var messageMediator = serviceLocator.ResolveType<IMessageMediator>();
            messageMediator.Unregister<int>(this, OnComplete, "HelpComplete");
            messageMediator.Register<int>(this, OnComplete, "HelpComplete");
            Closed += (sender, e) => messageMediator.Unregister<int>(this, OnComplete, "HelpComplete");

            this.Owner = Application.Current.MainWindow;
        }




        private void OnComplete(int completeCode)
        {
            // Lets queued dispatcher work at priorities above Background run before the dialog
            // result changes.
            DoEvents();
            if (this.DialogResult.GetValueOrDefault() && this.DialogResult.HasValue)
            {
                this.Close();
            }
            else
            {
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Queues ExitFrame at Background priority, then pushes a nested frame that keeps
        /// processing dispatcher work until that callback runs. Work at higher priorities, such as
        /// rendering and input, is therefore handled first.
        /// </summary>
        public void DoEvents()
        {
            var frame = new System.Windows.Threading.DispatcherFrame();
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background, new
                System.Windows.Threading.DispatcherOperationCallback(ExitFrame), frame);


            System.Windows.Threading.Dispatcher.PushFrame(frame);
        }

        public object ExitFrame(object f)
        {
            ((System.Windows.Threading.DispatcherFrame)f).Continue = false;
            return null;

        }



        protected override void OnActivated(EventArgs e)
        {

            if (Owner != null)
            {
                if (Owner.WindowState == WindowState.Maximized)
                {
                    this.Left = 0;
                    // Example: a maximized owner with ActualHeight 1000 gives Top (1000 - 400) / 2
                    // = 300.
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
