using System;
using System.Windows.Controls;
using Catel.IoC;
using Catel.Messaging;
using RalleVan.Models;

namespace RalleVan.Views
{
    /// <summary>
    /// The conflicting file pairs with a direction each, under an "All" row, inside
    /// ConflictDialog. Its view model is a ConflictViewModel over the ConflictModel it is given as
    /// DataContext.
    /// </summary>
    public partial class ConflictView : Catel.Windows.Controls.UserControl
    {
        /// <summary>The directions a pair can take, in the order the lists show them.</summary>
        public static readonly Array Directions = Enum.GetValues(typeof(ConflictPairModel.Directions));

        public ConflictView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A direction the user picks on the "All" row goes to every pair through
        /// "ConflictDirectionChanged". A selection made by the binding is not sent.
        /// </summary>
        private void OnAllDirectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = (ComboBox)sender;
            if (comboBox.SelectedItem == null || !(comboBox.IsDropDownOpen || comboBox.IsKeyboardFocusWithin))
                return;
            var messageMediator = ServiceLocator.Default.ResolveType<IMessageMediator>();
            messageMediator.SendMessage((ConflictPairModel.Directions)comboBox.SelectedItem, "ConflictDirectionChanged");
        }
    }
}
