  /*
   * Presents a message box. The model passed to the constructor becomes Catel's [Model], and its
   * MessageBoxTitle and MessageBoxMessage1 are mapped onto same-named properties for binding. The
   * single OK command only publishes a completion message and does not close this view model
   * itself.
   */
  using Catel.Data;
  using Catel.MVVM;
  using Catel.Messaging;
  using RalleVan.Models;

  namespace RalleVan.ViewModels {
    public class MetroMessageBoxViewModel : ViewModelBase {
        public MetroMessageBoxViewModel(MetroMessageBoxModel mmbm) {
            DoOK = new Command(OnDoOKExecute);
            MetroMessageBoxModel = mmbm;
        }
        public override string Title {
            get {
                return "MetroMessageBoxViewModel";
            }
        }

        #region Model

        /// <summary>
        /// The private setter keeps assignment inside this class, and only the constructor assigns
        /// it.
        /// </summary>
        [Model]
        public MetroMessageBoxModel MetroMessageBoxModel {
            get {
                return GetValue<MetroMessageBoxModel>(MetroMessageBoxModelProperty);
            }
            private set {
                SetValue(MetroMessageBoxModelProperty, value);
            }
        }

        public static readonly PropertyData MetroMessageBoxModelProperty = RegisterProperty("MetroMessageBoxModel", typeof(MetroMessageBoxModel), null);
        #endregion Model

        #region ViewModelToModel
        /// <summary>
        /// Mapped to MetroMessageBoxModel.MessageBoxTitle; the dialog view model that carries the
        /// same model type has no such mapping.
        /// </summary>
        [ViewModelToModel("MetroMessageBoxModel")]
        public string MessageBoxTitle {
            get {
                return GetValue<string>(MessageBoxTitleProperty);
            }
            set {
                SetValue(MessageBoxTitleProperty, value);
            }
        }

        public static readonly PropertyData MessageBoxTitleProperty = RegisterProperty("MessageBoxTitle", typeof(string), null);

        [ViewModelToModel("MetroMessageBoxModel")]
        public string MessageBoxMessage1 {
            get {
                return GetValue<string>(MessageBoxMessage1Property);
            }
            set {
                SetValue(MessageBoxMessage1Property, value);
            }
        }

        public static readonly PropertyData MessageBoxMessage1Property = RegisterProperty("MessageBoxMessage1", typeof(string), null);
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
            var messageMediator = GetService<IMessageMediator>();
            // Publishes int 0 under the MessageComplete tag; only recipients registered for int
            // messages with that tag receive it.
            messageMediator.SendMessage(0, "MessageComplete");
        }

        #endregion
    }
  }
