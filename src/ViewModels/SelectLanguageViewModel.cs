/*
 * Shows the system's detected language beside the application's current one and switches the
 * application language on request. ChangeLanguage applies a culture name at once: it sets
 * LanguageContext, stores the two-letter code in the user settings, broadcasts "LanguageChanged"
 * and refreshes PresentLanguage. DoOK only sends "SelectLanguagesComplete", since the choice is
 * already in effect by then.
 */
using System;
using Catel.Data;
using Catel.MVVM;
using RalleVan.Localization;
using System.Globalization;
using System.Windows.Markup;
using System.Windows;
using TraceTool;
using RalleVan.Models;
using Catel.Messaging;

namespace RalleVan.ViewModels
{
	/// <summary>
	/// SelectLanguageView view model.
	/// </summary>
	public class SelectLanguageViewModel : ViewModelBase
	{
        #region Constructors
        public SelectLanguageViewModel()
            : base(true)
        {
            DoOK = new Command(OnDoOKExecute);
            ChangeLanguage = new Command<string>(OnChangeLanguageExecute);
            // Both values are native names, such as "Deutsch (Deutschland)" for de-DE;
            // DetectedLanguage reads the thread's current culture and PresentLanguage the culture
            // the translations use.
            DetectedLanguage = System.Globalization.CultureInfo.CurrentCulture.NativeName;
            PresentLanguage = LanguageContext.Instance.Culture.NativeName;
        }
        #endregion

		#region Properties
		
		public override string Title { get { return "View model title"; } }

		/// <summary>
		/// Gets or sets the property value.
		/// </summary>
        [Model]
        public SelectLanguageModel SelectLanguageModel
        {
            get { return GetValue<SelectLanguageModel>(SelectLanguageModelProperty); }
            private set { SetValue(SelectLanguageModelProperty, value); }
        }

        public static readonly PropertyData SelectLanguageModelProperty = RegisterProperty("SelectLanguageModel", typeof(SelectLanguageModel));

        [ViewModelToModel(nameof(SelectLanguageModel))]
		public string DetectedLanguage
		{
			get { return GetValue<string>(DetectedLanguageProperty); }
			set { SetValue(DetectedLanguageProperty, value); }
		}

		public static readonly PropertyData DetectedLanguageProperty = RegisterProperty("DetectedLanguage", typeof(string));
                
        [ViewModelToModel(nameof(SelectLanguageModel))]
        public string PresentLanguage
        {
            get { return GetValue<string>(PresentLanguageProperty); }
            set { SetValue(PresentLanguageProperty, value); }
        }

        public static readonly PropertyData PresentLanguageProperty = RegisterProperty("PresentLanguage", typeof(string));

		#endregion
                
        #region Commands
        /// <summary>
        /// Gets the DoOK command.
        /// </summary>
        public Command DoOK { get; private set; }

        /// <summary>
        /// Method to invoke when the DoOK command is executed.
        /// </summary>
        private void OnDoOKExecute()
        {
            try
            {
                var mm = GetService<IMessageMediator>();
                // Sending the tag is all OK does; a failure to get the mediator or send is logged
                // to TTrace's error channel.
                mm.SendMessage<int>(0, "SelectLanguagesComplete");
            }
            catch (Exception ex)
            {
                TTrace.Error.Send(string.Format("Error setting Languages: {0}", ex.Message));
            }
        }
        #endregion
                
        #region Commands

        /// <summary>
        /// Gets the ChangeLanguage command.
        /// </summary>
        public Command<string> ChangeLanguage { get; private set; }

        /// <summary>
        /// Method to invoke when the ChangeLanguage command is executed.
        /// </summary>
        private void OnChangeLanguageExecute(string language)
        {
            // The parameter is a culture name; an unknown name makes GetCultureInfo throw
            // CultureNotFoundException, and nothing in this method catches it.
            LanguageContext.Instance.Culture = System.Globalization.CultureInfo.GetCultureInfo(language);
            // Only the language part is kept, so "de-DE" is stored as "de".
            Properties.Settings.Default.Language = LanguageContext.Instance.Culture.TwoLetterISOLanguageName;
            var mm = GetService<IMessageMediator>();
            // The message carries the name as passed in, not the stored two-letter code.
            mm.SendMessage<string>(language, "LanguageChanged");
            // Read back from LanguageContext after the change, so the display shows the culture
            // actually applied.
            PresentLanguage = LanguageContext.Instance.Culture.NativeName;
        }
        #endregion
    }
}
