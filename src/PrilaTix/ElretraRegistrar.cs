using System;
using RalleVan;
using RalleVan.PELBEDOR;

namespace PrilaTix
{
    /// <summary>
    /// The registrar the wizard checks the registration with: the RegistrationData fields stand on
    /// it directly, and each call is handed to the project's own PELBEDORRegister.
    /// </summary>
    public class ElretraRegistrar
    {
        public string firstName;
        public string middleInitial;
        public string lastName;
        public string address1;
        public string address2;
        public string city;
        public string state;
        public string zipcode;
        public string country;
        public string phoneNumber;
        public string emailAddress;
        public string serialNumber;
        public bool registerForTrial;

        private PELBEDORRegister register;

        /// <summary>
        /// Starts from the registration data the register loaded from the saved settings.
        /// </summary>
        public ElretraRegistrar()
        {
            register = new PELBEDORRegister();
            RegistrationData data = register.GetRegistrationInfo();
            firstName = data.firstName;
            middleInitial = data.middleInitial;
            lastName = data.lastName;
            address1 = data.address1;
            address2 = data.address2;
            city = data.city;
            state = data.state;
            zipcode = data.zipcode;
            country = data.country;
            phoneNumber = data.phoneNumber;
            emailAddress = data.emailAddress;
            serialNumber = data.serialNumber;
            registerForTrial = data.registerForTrial;
        }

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
            RegistrationData data = register.GetRegistrationInfo();
            data.firstName = firstName;
            data.middleInitial = middleInitial;
            data.lastName = lastName;
            data.address1 = address1;
            data.address2 = address2;
            data.city = city;
            data.state = state;
            data.zipcode = zipcode;
            data.country = country;
            data.phoneNumber = phoneNumber;
            data.emailAddress = emailAddress;
            data.serialNumber = serialNumber ?? "";
            data.registerForTrial = registerForTrial;
            register.SetRegistrationInfo(ref data);
            return (RegistrationResult)(int)register.SendRegistration();
        }
    }
}
