namespace RalleVan.Views
{
    /// <summary>
    /// The language choice, inside SelectLanguageDialog. Its view model is a SelectLanguageViewModel of its own, since the dialog has no model.
    /// </summary>
    public partial class SelectLanguageView : Catel.Windows.Controls.UserControl
    {
        public SelectLanguageView()
        {
            InitializeComponent();
        }
    }
}
