  /*
   * Carries a ProgramSettingsModel for a dialog host; the model is passed in once and stored as a
   * registered property without [Model], so none of its values are mapped here.
   * ProgramSettingsViewModel is the one that maps SslEnabled and SaveSettings.
   */
  using Catel.Data;
  using Catel.MVVM;
  using RalleVan.Models;

  namespace RalleVan.ViewModels {
    public class ProgramSettingsDialogViewModel : ViewModelBase {
        public ProgramSettingsDialogViewModel(ProgramSettingsModel pm) {
           ProgramSettingsModel = pm;
        }

        public override string Title {
            get {
                return "Program Settings Dialog ViewModel";
            }
        }

        #region Model

        public ProgramSettingsModel ProgramSettingsModel {
            get {
                return GetValue<ProgramSettingsModel>(ProgramSettingsModelProperty);
            }
            set {
                SetValue(ProgramSettingsModelProperty, value);
            }
        }

        public static readonly PropertyData ProgramSettingsModelProperty = RegisterProperty("ProgramSettingsModel", typeof(ProgramSettingsModel), null);
        #endregion Model
    }
  }
