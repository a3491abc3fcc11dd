  /*
   * Asks a yes/no question. The constructor wires two commands and installs the given
   * MetroYesNoModel as Catel's [Model], whose title, message and Answer are mapped onto same-named
   * properties. Each command first writes Answer, which Catel copies to the model through the
   * mapping. It then publishes YesNoComplete with 1 for yes or 0 for no, so a recipient can read
   * either the payload or the model.
   */
  using Catel.Data;
  using Catel.MVVM;
  using RalleVan.Models;
  using Catel.Messaging;

  namespace RalleVan.ViewModels {
    public class MetroYesNoViewModel : ViewModelBase {
        public MetroYesNoViewModel(MetroYesNoModel mynm)  {
            DoYes = new Command(OnDoYesExecute);
            DoNo = new Command(OnDoNoExecute);
            MetroYesNoModel = mynm;
        }
        public override string Title {
            get {
                return "MetroYesNoViewModel";
            }
        }

        #region Model

        [Model]
        public MetroYesNoModel MetroYesNoModel {
            get {
                return GetValue<MetroYesNoModel>(MetroYesNoModelProperty);
            }
            private set {
                SetValue(MetroYesNoModelProperty, value);
            }
        }

        public static readonly PropertyData MetroYesNoModelProperty = RegisterProperty("MetroYesNoModel", typeof(MetroYesNoModel), null);
        #endregion Model

        #region ViewModelToModel
        [ViewModelToModel("MetroYesNoModel")]
        public string MessageBoxTitle {
            get {
                return GetValue<string>(MessageBoxTitleProperty);
            }
            set {
                SetValue(MessageBoxTitleProperty, value);
            }
        }

        public static readonly PropertyData MessageBoxTitleProperty = RegisterProperty("MessageBoxTitle", typeof(string), null);

        [ViewModelToModel("MetroYesNoModel")]
        public string MessageBoxMessage {
            get {
                return GetValue<string>(MessageBoxMessageProperty);
            }
            set {
                SetValue(MessageBoxMessageProperty, value);
            }
        }

        public static readonly PropertyData MessageBoxMessageProperty = RegisterProperty("MessageBoxMessage", typeof(string), null);

        /// <summary>
        /// No command reads Answer; the commands only write it, and each write is copied to
        /// MetroYesNoModel.Answer.
        /// </summary>
        [ViewModelToModel("MetroYesNoModel")]
        public bool Answer {
            get {
                return GetValue<bool>(AnswerProperty);
            }
            set {
                SetValue(AnswerProperty, value);
            }
        }

        public static readonly PropertyData AnswerProperty = RegisterProperty("Answer", typeof(bool), null);
        #endregion
        #region Commands

        /// <summary>
        /// Gets the DoYes command.
        /// </summary>
        public Command DoYes {
            get;
            private set;
        }

        /// <summary>
        /// Method to invoke when the DoYes command is executed.
        /// </summary>
        private void OnDoYesExecute() {
            // Answer is set before the message goes out, so a recipient reading the model already
            // sees true.
            Answer = true;
            var messageMediator = GetService<IMessageMediator>();
            // Payload 1 means yes, and DoNo sends 0 under the same tag, so recipients tell the
            // answers apart by value.
            messageMediator.SendMessage(1,"YesNoComplete");
        }
        /// <summary>
        /// Gets the DoNo command.
        /// </summary>
        public Command DoNo {
            get;
            private set;
        }

        /// <summary>
        /// Method to invoke when the DoNo command is executed.
        /// </summary>
        private void OnDoNoExecute() {
            // Same order as DoYes: the model holds false before the 0 message is published.
            Answer = false;
            var messageMediator = GetService<IMessageMediator>();
            messageMediator.SendMessage(0, "YesNoComplete");
        }

        #endregion
    }
  }
