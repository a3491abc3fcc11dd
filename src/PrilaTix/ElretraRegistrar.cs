using System;
using RalleVan;
using RalleVan.PELBEDOR;

namespace PrilaTix
{
    /// <summary>
    /// The registrar the wizard checks the registration with: the RegistrationData fields stand on
    /// it directly, and each call is handed to the project's own PELBEDORRegister.
    /// </summary>
    public class ElretraRegistrar : RegistrationData
    {
        private PELBEDORRegister register = new PELBEDORRegister();

        public RegistrationStatus GetRegistrationState()
        {
            return (RegistrationStatus)(int)register.GetRegistrationState();
        }

        public string GetReturnedSerialNumber()
        {
            return register.GetReturnedSerialNumber();
        }

        public int TrialDaysLeft
        {
            get { return register.TrialDaysLeft(); }
        }

        /// <summary>
        /// Hands the fields to the register and sends them. A serial number that was never typed
        /// goes as "", so that a trial can be requested.
        /// </summary>
        public RegistrationResult SendRegistration()
        {
            serialNumber = serialNumber ?? "";
            RegistrationData data = this;
            register.SetRegistrationInfo(ref data);
            return (RegistrationResult)(int)register.SendRegistration();
        }
    }
}
