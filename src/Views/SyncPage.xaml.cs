/*
 * Code-behind for a Catel user control that hosts the sync page and ties itself to SyncViewModel
 * by overriding the view-model type lookup.
 */
namespace RalleVan.Views
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using Catel.Windows.Controls;
	
    using Catel.Logging;
    using Catel.Windows;
    using Catel.Windows.Data;

	using Catel.IoC;
	using Catel.MVVM;
	using Catel.Windows.Interactivity;

	using RalleVan.Localization;
    
    using RalleVan.ViewModels;
    
    
    /// <summary>
    /// Interaction logic for the SyncPage.xaml
    /// </summary>
	#pragma warning disable 0105  
    public partial class SyncPage : Catel.Windows.Controls.UserControl
    {
		
        public SyncPage()
        {
			// Set before InitializeComponent so Catel does not look for an info-bar message
			// control.
			this.SkipSearchingForInfoBarMessageControl = true;
			            
			InitializeComponent();
        }
		
		protected override Type GetViewModelType()
        {
         return typeof(SyncViewModel);
        }
		
    }
	#pragma warning restore 0105
}
