  /*
   * Edits program settings held in a ProgramSettingsModel, with SslEnabled and SaveSettings mapped
   * to the model by Catel. OK and Cancel both publish ProgramSettingsComplete with payload 0. The
   * two outcomes differ only in SaveSettings, which each command writes before publishing, so a
   * recipient has to read the model rather than the payload.
   */
  using Catel.Data;
  using Catel.MVVM;
  using Catel.Messaging;
  using RalleVan.Models;

  namespace RalleVan.ViewModels {
    public class ProgramSettingsViewModel : ViewModelBase {
        public ProgramSettingsViewModel() {
            DoOK = new Command(OnDoOKExecute);
            DoCancel = new Command(OnDoCancelExecute);
        }
        /// <summary>
        /// Chains to the parameterless constructor so the commands exist before the model is
        /// attached; without this() DoOK and DoCancel would stay null.
        /// </summary>
        public ProgramSettingsViewModel(ProgramSettingsModel pm):this() {
            ProgramSettingsModel = pm;
        }
        public override string Title {
            get {
                return "ProgramSettingsViewModel";
            }
        }

        #region Model

        /// <summary>
        /// The public setter lets callers replace the settings model after construction; Catel then
        /// maps the properties below to the new model.
        /// </summary>
        [Model]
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

        #region ViewModelToModel
        /// <summary>
        /// No command touches SslEnabled; each value set on it reaches the model through the
        /// mapping.
        /// </summary>
        [ViewModelToModel("ProgramSettingsModel")]
        public bool SslEnabled {
            get {
                return GetValue<bool>(SslEnabledProperty);
            }
            set {
                SetValue(SslEnabledProperty, value);
            }
        }

        public static readonly PropertyData SslEnabledProperty = RegisterProperty("SslEnabled", typeof(bool), null);

        [ViewModelToModel("ProgramSettingsModel")]
        public bool SaveSettings {
            get {
                return GetValue<bool>(SaveSettingsProperty);
            }
            set {
                SetValue(SaveSettingsProperty, value);
            }
        }

        public static readonly PropertyData SaveSettingsProperty = RegisterProperty("SaveSettings", typeof(bool), null);
        #endregion

        #region Commands

        /// <summary>
        /// Gets the DoOK command.
        /// </summary>
        public Command DoOK {
            get;
            private set;
        }

        /// <summary>
        /// Method to invoke when the DoOK command is executed.
        /// </summary>
        private void OnDoOKExecute() {
            // True here and false in DoCancel is the only thing that tells the two commands apart.
            SaveSettings = true;
            var messageMediator = GetService<IMessageMediator>();
            messageMediator.SendMessage(0, "ProgramSettingsComplete");
        }
        /// <summary>
        /// Gets the DoCancel command.
        /// </summary>
        public Command DoCancel {
            get;
            private set;
        }

        /// <summary>
        /// Method to invoke when the DoCancel command is executed.
        /// </summary>
        private void OnDoCancelExecute() {
            SaveSettings = false;
            var messageMediator = GetService<IMessageMediator>();
            messageMediator.SendMessage(0, "ProgramSettingsComplete");
        }

        #endregion
    }
  }
