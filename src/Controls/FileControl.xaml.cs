/*
 * Catel user-control code-behind with no logic of its own; content and bindings live in the XAML.
 */
namespace RalleVan.Controls
{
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
    /// Interaction logic for the FileControl.xaml
    /// </summary>
    public partial class FileControl : Catel.Windows.Controls.UserControl
    {
        public FileControl()
        {
            // Loads the XAML markup into this instance.
            InitializeComponent();
        }
    }
}
