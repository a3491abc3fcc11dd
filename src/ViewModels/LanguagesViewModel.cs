  /*
   * Switches the UI culture from a command parameter. The culture is set on the shared
   * LanguageContext first, then a LanguageChanged message carrying the same name is published, and
   * the view model closes last.
   */
  using System.Globalization;
  using Catel.Data;
  using Catel.MVVM;
  using Catel.Messaging;
  using RalleVan.Localization;
  using RalleVan.Models;

  namespace RalleVan.ViewModels {
    public class LanguagesViewModel : ViewModelBase {
        public LanguagesViewModel() {
            // Command<string> passes the bound command parameter, a culture name, to the handler.
            ChangeLanguage = new Command<string>(OnChangeLanguageExecute);
        }

        public override string Title {
            get {
                return "Languages";
            }
        }

        #region Model

        [Model]
        public LanguagesModel LanguagesModel {
            get {
                return GetValue<LanguagesModel>(LanguagesModelProperty);
            }
            private set {
                SetValue(LanguagesModelProperty, value);
            }
        }

        public static readonly PropertyData LanguagesModelProperty = RegisterProperty("LanguagesModel", typeof(LanguagesModel), null);
        #endregion Model

        #region Commands

        /// <summary>
        /// Gets the ChangeLanguage command.
        /// </summary>
        public Command<string> ChangeLanguage {
            get;
            private set;
        }

        /// <summary>
        /// Method to invoke when the ChangeLanguage command is executed.
        /// </summary>
        private void OnChangeLanguageExecute(string language) {
            // GetCultureInfo throws CultureNotFoundException for an unknown name such as xx-YY,
            // before any message is sent or the view model closes.
            LanguageContext.Instance.Culture = CultureInfo.GetCultureInfo(language);
            var messageMediator = GetService<IMessageMediator>();
            messageMediator.SendMessage(language, "LanguageChanged");
            Close();
        }

        #endregion
    }
  }
