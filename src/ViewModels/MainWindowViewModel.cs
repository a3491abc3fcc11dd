/*
 * Holds a view model with no properties or commands beyond a fixed Title; its constructor only
 * passes fixed flags to the Catel base class.
 */
namespace RalleVan.ViewModels
{
    using Catel.MVVM;

    public class MainWindowViewModel : ViewModelBase
    {
        #region Constructors
        public MainWindowViewModel()
            : base(true, false, false)
        {
        }
        #endregion

        public override string Title { get { return "View model title"; } }  //View model title
    }       
}
