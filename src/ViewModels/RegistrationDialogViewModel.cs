  /*
   * Carries a RegistrationModel for a dialog host. The model given to the constructor is stored as
   * a publicly settable Catel registered property without the [Model] attribute, so Catel maps
   * none of its members onto this view model.
   */
  using Catel.Data;
  using Catel.MVVM;
  using RalleVan.Models;

  namespace RalleVan.ViewModels {
    public class RegistrationDialogViewModel : ViewModelBase {
        public RegistrationDialogViewModel(RegistrationModel rm)  {
            RegistrationModel = rm;
        }
        public override string Title {
            get {
                return "View model title";
            }
        }

        #region Model

        public RegistrationModel RegistrationModel {
            get {
                return GetValue<RegistrationModel>(RegistrationModelProperty);
            }
            set {
                SetValue(RegistrationModelProperty, value);
            }
        }

        public static readonly PropertyData RegistrationModelProperty = RegisterProperty("RegistrationModel", typeof(RegistrationModel), null);
        #endregion Model
    }
  }
