namespace RalleVan.Elretra {
    /// <summary>
    /// The languages flyout: one button per language. Its view model, a LanguagesViewModel, comes
    /// by name.
    /// </summary>
    public partial class LanguagesView : Catel.Windows.Controls.UserControl {
        #region Constructors and Destructors

        public LanguagesView() {
            this.InitializeComponent();
        }

        #endregion
    }
}
