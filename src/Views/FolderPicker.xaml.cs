/*
 * Shows a folder picking window around a folder picker control and passes the chosen path to its
 * view model. When a view model is given up front, the control is handed to it and initialised
 * from its initial folder model. When none is given, the view model is picked up later from the
 * data context, and this class does no initialisation. OK writes the selected path back before
 * accepting, and Refresh reinitialises the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;



using RalleVan.Controls;
using System.Windows.Interop;

using Catel;
using Catel.IoC;
using Catel.Services;

using Microsoft.Win32;
using MahApps.Metro.Controls;
using RalleVan.ViewModels;
using Catel.Messaging;





namespace RalleVan.Views
{
    /// <summary>
    /// Interaction logic for FolderPicker.xaml
    /// </summary>
    public partial class FolderPicker : MetroWindow
    {
        
        
        
        /// <summary>
        /// Null when the parameterless constructor is used, until a view model arrives as DataContext.
        /// </summary>
        FolderPickerViewModel viewModel;



        public FolderPicker()
            : this(null)
        {
            // A data context that is not a FolderPickerViewModel leaves the field null, and OK
            // then skips writing the path.
            DataContextChanged += (sender, e) => viewModel = e.NewValue as FolderPickerViewModel;
        }

        



        public FolderPicker(FolderPickerViewModel viewModel)
        {
            InitializeComponent();
            this.viewModel = viewModel;
            if (viewModel != null)
            {
                viewModel.FolderPickerControl = this.FolderPickerControl;

                // Requires InitialFolderModel to be non-null whenever a view model is passed.
                FolderPickerControl.Init(viewModel.InitialFolderModel, viewModel.InitialFolderModel.ConnectionID);
            }
        }





        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.viewModel != null)
                this.viewModel.SelectedPath = FolderPickerControl.SelectedPath;

            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // When the thread is not in a modal loop, the window is closed directly instead of
            // setting DialogResult, which WPF allows only for a window shown with ShowDialog.
            var isThreadModal = ComponentDispatcher.IsThreadModal;

            if (isThreadModal)
            {
                this.DialogResult = false;
            }
            else
            {
                Close();
            }
        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            FolderPickerControl.CreateNewFolder();
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {

            // The control is reset to the other folder model when one is set, and to the initial
            // one otherwise. The initial model's connection ID is used in both cases.
            if (this.viewModel.OtherFolderModel != null)
                FolderPickerControl.Init(this.viewModel.OtherFolderModel, this.viewModel.InitialFolderModel.ConnectionID);
            else
                FolderPickerControl.Init(this.viewModel.InitialFolderModel, this.viewModel.InitialFolderModel.ConnectionID);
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
                    this.Left = Owner.Left + 1;
                    this.Top = Owner.Top + (Owner.Height - 200) / 2;
                    this.Width = Owner.Width - 2;
                }
            }

            base.OnActivated(e);
        }
    }
}
