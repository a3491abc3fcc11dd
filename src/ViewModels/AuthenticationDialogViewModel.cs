/*
 * Wraps a freshly created AuthenticateModel, built from the device name passed to the constructor,
 * for a dialog. The DeviceName property here is separate: the constructor leaves it unset and it
 * is not mapped to the model.
 */
using Catel.Data;
using Catel.MVVM;
using RalleVan.Models;

namespace RalleVan.ViewModels
{
    public class AuthenticationDialogViewModel : ViewModelBase
    {
        #region Constructors
        public AuthenticationDialogViewModel(string deviceName) : base(true, false, false) {
            // The model is created here, so each instance gets its own model. The public setter
            // lets callers replace it later.
            AuthenticateModel = new AuthenticateModel(deviceName);
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets the title of the view model.
        /// </summary>
        /// <value>The title.</value>
        public override string Title { get { return "View model title"; } }

        public string DeviceName
        {
            get { return GetValue<string>(DeviceNameProperty); }
            set { SetValue(DeviceNameProperty, value); }
        }

        public static readonly PropertyData DeviceNameProperty = RegisterProperty("DeviceName", typeof(string));

        public AuthenticateModel AuthenticateModel
        {
            get { return GetValue<AuthenticateModel>(AuthenticateModelProperty); }
            set { 
                SetValue(AuthenticateModelProperty, value); 
            }
        }
        public static readonly PropertyData AuthenticateModelProperty = RegisterProperty("AuthenticateModel", typeof(AuthenticateModel));
        #endregion
    }
}
