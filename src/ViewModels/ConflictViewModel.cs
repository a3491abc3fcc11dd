using Catel.Data;
using Catel.MVVM;
using Catel.Messaging;
using Catel.IoC;
using Catel.MVVM.Services;
using RalleVan.Models;
using RalleVan.Localization;

namespace RalleVan.ViewModels
{
    /// <summary>
    /// ConflictViewModel view model.
    /// </summary>
    public class ConflictViewModel : ViewModelBase
    {
        #region Constructor & destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ConflictViewModel"/> class.
        /// </summary>
        public ConflictViewModel(ConflictModel cm)
            : base(registerInMediator: true, addConstructorForExpressions: false,
            addParameterlessConstructorForSerialization: false)
        {
            // DoOK is created before the model is assigned, so the command exists as soon as the
            // view binds.
            DoOK = new Command(OnDoOKExecute);
            // Setting the [Model] property lets Catel map AllPair, ConflictPairs, Device1 and
            // Device2 onto this ConflictModel.
            ConflictModel = cm;

            IServiceLocator serviceLocator = ServiceLocator.Default;
            IMessageMediator messageMediator = serviceLocator.ResolveType<IMessageMediator>();
            // Unregistering first keeps this handler registered at most once for this instance
            // under the "ConflictDirectionChanged" tag. Otherwise a single direction message could
            // be handled twice.
            messageMediator.Unregister<ConflictPairModel.Directions>(
                this,
                OnConflictDirectionChanged, "ConflictDirectionChanged");
            messageMediator.Register<ConflictPairModel.Directions>(
                	this,
                    OnConflictDirectionChanged, "ConflictDirectionChanged");
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the title of the view model.
        /// </summary>
        /// <value>The title.</value>
        public override string Title
        {
            get { return "ConflictViewModel"; }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [Model]
        public ConflictModel ConflictModel
        {
            // The setter is private, so the model is only replaced from inside this class; the
            // constructor is the only place that does so.
            get { return GetValue<ConflictModel>(ConflictModelProperty); }
            private set { SetValue(ConflictModelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("ConflictModel")]
        public ConflictPairModel AllPair
        {
            // Because of the ViewModelToModel mapping, writing this property writes through to
            // ConflictModel.AllPair.
            get { return GetValue<ConflictPairModel>(AllPairProperty); }
            set { SetValue(AllPairProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("ConflictModel")]
        public System.Collections.ObjectModel.ObservableCollection<ConflictPairModel>
            ConflictPairs
        {
            get { return GetValue<System.Collections.ObjectModel.ObservableCollection<ConflictPairModel>>(ConflictPairsProperty); }
            set { SetValue(ConflictPairsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("ConflictModel")]
        public MyDeviceModel Device1
        {
            get { return GetValue<MyDeviceModel>(Device1Property); }
            set { SetValue(Device1Property, value); }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel("ConflictModel")]
        public MyDeviceModel Device2
        {
            get { return GetValue<MyDeviceModel>(Device2Property); }
            set { SetValue(Device2Property, value); }
        }
        #endregion

        /// <summary>
        /// Register the ConflictModel property so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData ConflictModelProperty = Catel.Data.ModelBase.RegisterProperty("ConflictModel", typeof(ConflictModel));

        /// <summary>
        /// Register the AllPair property so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData AllPairProperty = Catel.Data.ModelBase.RegisterProperty("AllPair", typeof(ConflictPairModel));

        /// <summary>
        /// Register the ConflictPairs property so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData ConflictPairsProperty = Catel.Data.ModelBase.RegisterProperty("ConflictPairs", typeof(System.Collections.ObjectModel.ObservableCollection<ConflictPairModel>));

        /// <summary>
        /// Register the Device1 property so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData Device1Property = Catel.Data.ModelBase.RegisterProperty("Device1", typeof(MyDeviceModel));

        /// <summary>
        /// Register the Device2 property so it is known in the class.
        /// </summary>
        public static readonly Catel.Data.PropertyData Device2Property = Catel.Data.ModelBase.RegisterProperty("Device2", typeof(MyDeviceModel));


        #region Methods

        /// <summary>
        /// Applies a direction broadcast to every conflict pair. If some pairs cannot take it, a
        /// warning dialog is shown once and those pairs keep their current Direction. ConflictPairs
        /// must be set before a message arrives; an empty collection changes nothing.
        /// </summary>
        private void OnConflictDirectionChanged(ConflictPairModel.Directions direction)
        {
            // This flag limits the warning to one dialog per message, however many pairs match.
            bool toasted = false;
            foreach (ConflictPairModel cpm in ConflictPairs)
            {
                // Pairs that match one of these SyncDirection and direction combinations are left
                // untouched. Every other pair falls through to the else branch.
                if ((cpm.SyncDirection != SyncDirections.Newest &&
                    direction == ConflictPairModel.Directions.Newest) ||
                    (cpm.SyncDirection == SyncDirections.Left && 
                    direction == ConflictPairModel.Directions.Left) ||
                    (cpm.SyncDirection == SyncDirections.Right && 
                    direction == ConflictPairModel.Directions.Right))
                {
                    // don't need to pop this a dozen times:
                    if (!toasted)
                    {
                        MetroMessageBoxModel mmbm = new MetroMessageBoxModel();
                        // The title and message are looked up in the current language dictionary
                        // by key, so they follow the active language.
                        mmbm.MessageBoxTitle = LanguageDictionary.Current.Translate<string>("185", "Text");
                        mmbm.MessageBoxMessage1 = LanguageDictionary.Current.Translate<string>("186", "Text");
                        MetroMessageBoxDialogViewModel mmbdvm = new MetroMessageBoxDialogViewModel(mmbm);
                        IServiceLocator serviceLocator = ServiceLocator.Default;
                        IUIVisualizerService uiVisualizerService = serviceLocator.ResolveType<Catel.MVVM.Services.IUIVisualizerService>();
                        // ShowDialog is modal, so the loop over the remaining pairs resumes only
                        // after the user closes the warning.
                        uiVisualizerService.ShowDialog(mmbdvm);
                        toasted = true;
                    }
                }
                else
                {
                    // Only pairs not caught by the check above get the new direction.
                    cpm.Direction = direction;
                }
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// DoOK command.
        /// </summary>
        public Command DoOK { get; private set; }

        /// <summary>
        /// Method to invoke when the DoOK command is executed.
        /// </summary>
        private void OnDoOKExecute()
        {
            // Listeners match on the "ConflictDialogComplete" tag. The int payload is always 0 and
            // carries no meaning.
            var messageMediator = GetService<IMessageMediator>();
            messageMediator.SendMessage<int>(0, "ConflictDialogComplete");
        }
        #endregion
    }
}
