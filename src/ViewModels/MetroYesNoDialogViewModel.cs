  /*
   * Holds a MetroYesNoModel for a dialog host, set once in the constructor and stored as a plain
   * registered property. Without the [Model] attribute, Catel maps none of its members onto this
   * view model.
   */
  using Catel.Data;
  using Catel.MVVM;
  using RalleVan.Models;

  namespace RalleVan.ViewModels {
    public class MetroYesNoDialogViewModel : ViewModelBase {
        public MetroYesNoDialogViewModel(MetroYesNoModel mmbm) {
            MetroYesNoModel = mmbm;
        }
        public override string Title {
            get {
                return "MetroMessageBoxDialogViewModel";
            }
        }

        #region Model

        public MetroYesNoModel MetroYesNoModel {
            get {
                return GetValue<MetroYesNoModel>(MetroYesNoModelProperty);
            }
            set {
                SetValue(MetroYesNoModelProperty, value);
            }
        }

        public static readonly PropertyData MetroYesNoModelProperty = RegisterProperty("MetroYesNoModel", typeof(MetroYesNoModel), null);
        #endregion Model
    }
  }
