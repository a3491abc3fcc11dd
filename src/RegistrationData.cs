/*
 * Holds registration details as plain public fields with no logic beyond the constructor. The
 * constructor sets every text field except serialNumber to an empty string, turns the trial flag
 * off, and then fills in first name, last name and email from the saved application settings.
 */
using System.Xml.Serialization;
using System.Security.Cryptography;
using RalleVan;

namespace RalleVan
{
    public class RegistrationData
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
        public string proxyUser;
        public string proxyPassword;
        public string wrapperKey;
        public bool registerForTrial;

        public RegistrationData()
        {
            // The empty defaults run first so that no field the settings leave untouched is null.
            // serialNumber is not in this list and stays null.
            this.firstName = "";
            this.middleInitial = "";
            this.lastName = "";
            this.address1 = "";
            this.address2 = "";
            this.city = "";
            this.state = "";
            this.zipcode = "";
            this.country = "";
            this.phoneNumber = "";
            this.emailAddress = "";
            this.proxyUser = "";
            this.proxyPassword = "";
            this.wrapperKey = "";
            this.registerForTrial = false;

            // These replace the empty defaults, so the settings values are what these three fields
            // hold after construction.
            this.firstName = Properties.Settings.Default.FirstName;
            this.lastName = Properties.Settings.Default.LastName;
            this.emailAddress = Properties.Settings.Default.Email;
        }

    }
}
