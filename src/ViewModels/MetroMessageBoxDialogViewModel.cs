  /*
   * Holds a MetroMessageBoxModel for a dialog host, given once in the constructor. Without the
   * [Model] attribute it is a plain registered property and Catel maps none of its members.
   * HelpViewModel builds one for its no-update notice and passes it to
   * IUIVisualizerService.ShowDialog.
   */
  using Catel.Data;
  using Catel.MVVM;
  using RalleVan.Models;

  namespace RalleVan.ViewModels {
    public class MetroMessageBoxDialogViewModel : ViewModelBase {
        public MetroMessageBoxDialogViewModel(MetroMessageBoxModel mmbm) {
            MetroMessageBoxModel = mmbm;
        }
        public override string Title {
            get {
                return "MetroMessageBoxDialogViewModel";
            }
        }

        #region Model

        public MetroMessageBoxModel MetroMessageBoxModel {
            get {
                return GetValue<MetroMessageBoxModel>(MetroMessageBoxModelProperty);
            }
            set {
                SetValue(MetroMessageBoxModelProperty, value);
            }
        }

        public static readonly PropertyData MetroMessageBoxModelProperty = RegisterProperty("MetroMessageBoxModel", typeof(MetroMessageBoxModel), null);
        #endregion Model
    }
  }
