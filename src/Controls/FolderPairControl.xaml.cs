namespace RalleVan.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using Catel.Windows.Controls;

	using Catel.Windows;
	using Catel.Windows.Data;
	using Catel.Logging;
	using Catel.IoC;
	using Catel.MVVM;
	using Catel.Messaging;
	using Catel.Windows.Interactivity;

	using RalleVan.Localization;
    
    using RalleVan.ViewModels;
	using RalleVan.Models;
    
    
    /// <summary>
    /// Interaction logic for the FolderPairControl.xaml
    /// </summary>
    public partial class FolderPairControl : Catel.Windows.Controls.UserControl
    {
        public FolderPairControl()
        {
            InitializeComponent();
        }

        private void PairEnabled_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void PairEnabled_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        #region Callbacks
        /// <summary>
        /// We have to go through all this crap because wpf doesn't support event forwarding
        /// on inherit _Data.
        /// 
        /// so we need to get the viewmodel and call the specific event from there
        /// passing the data.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLeftFolderTapped(object sender, RoutedEventArgs e)
        {
            // The DataContext is the pair item; the command argument comes from it, not from the
            // clicked button.
            var model = this.DataContext as FolderPairModel;
 
            // The click is marked handled before the null checks, so it never bubbles even when
            // nothing runs.
            e.Handled = true;   // dont allow the child to pass the event up.

            var vm = this.ViewModel as FolderPairViewModel;
            // Both the Catel view model and the pair item must be present, otherwise the click
            // does nothing.
            if ((vm != null) && (model != null))
            {
                vm.LeftFolderTapped.Execute(model);
            }
        }

        private void OnRightFolderTapped(object sender, RoutedEventArgs e)
        {
            // The pair item taken from the DataContext is passed to the right-folder command.
            var model = this.DataContext as FolderPairModel;
 
            e.Handled = true;   // dont allow the child to pass the event up.

            var vm = this.ViewModel as FolderPairViewModel;
            if ((vm != null) && (model != null))
            {
                vm.RightFolderTapped.Execute(model);
            }
        }

        private void OnDirectionTapped(object sender, RoutedEventArgs e)
        {
            // The pair item taken from the DataContext is passed to the direction command.
            var model = this.DataContext as FolderPairModel;
 
            e.Handled = true;   // dont allow the child to pass the event up.

            var vm = this.ViewModel as FolderPairViewModel;
            if ((vm != null) && (model != null))
            {
                vm.DirectionTapped.Execute(model);
            } 
        }

        private void OnRemovedTapped(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as FolderPairModel;

            e.Handled = true;   // dont allow the child to pass the event up.

            var vm = this.ViewModel as FolderPairViewModel;
            // The view model must exist even though removal does not use it.
            if ((vm != null) && (model != null))
            {
                var serviceLocator = ServiceLocator.Default;
                var messageMediator = serviceLocator.ResolveType<IMessageMediator>();

                // Removal is sent through the mediator under the "RemovePair" tag, not through a
                // view model command. Only handlers registered for FolderPairModel with that tag
                // receive it.
                messageMediator.SendMessage<FolderPairModel>(model, "RemovePair");
            }
        }
        #endregion 
    }
}
