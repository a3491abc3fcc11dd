/*
 * Exercises ElretraRegistrar's trial and serial-number paths against freshly reset application
 * settings. When no server is reachable, it checks that a trial stays usable and that a
 * well-formed serial is never confirmed. A local check WizardAccepts mirrors the condition under
 * which the wizard lets the program start. The "Settings" collection keeps these tests from
 * running in parallel with others that share Settings.Default.
 */
using System;
using PrilaTix;
using RalleVan.Properties;
using Xunit;

namespace RalleVan.Tests
{
    /// <summary>
    /// Registration and trial through ElretraRegistrar, as WizardWindow calls it at first
    /// activation, each on fresh settings. The registration server is unreachable here.
    /// </summary>
    [Collection("Settings")]
    public class RegistrationTests
    {
        public RegistrationTests()
        {
            // xUnit builds a new instance for each test, so every test starts from reset settings.
            Settings.Default.Reset();
        }

        /// <summary>The wizard's loop accepts a registrar in this state.</summary>
        private static bool WizardAccepts(ElretraRegistrar lr)
        {
            // A registered state is always accepted, and a trial is accepted only while
            // TrialDaysLeft is above 0.
            var rs = lr.GetRegistrationState();
            return rs == RegistrationStatus.Registered || (lr.TrialDaysLeft > 0 && rs == RegistrationStatus.Trial);
        }

        private static ElretraRegistrar Filled(string serial)
        {
            var lr = new ElretraRegistrar();
            lr.firstName = "Ann";
            lr.lastName = "Lee";
            lr.emailAddress = "ann@example.com";
            lr.serialNumber = serial;
            // A null or empty serial means the user is asking for a trial instead of registering.
            lr.registerForTrial = string.IsNullOrEmpty(serial);
            return lr;
        }

        [Fact]
        public void FirstStartIsATrialThatStaysOnWhenTheServerCannotBeReached()
        {
            var lr = Filled(null);
            Assert.Equal(RegistrationStatus.Trial, lr.GetRegistrationState());
            // Fresh settings give the full 30-day trial.
            Assert.Equal(30, lr.TrialDaysLeft);

            // With no server, the request fails with a communication error, yet the state stays
            // Trial, so the wizard still lets the user in.
            Assert.Equal(RegistrationResult.InternetCommunicationError, lr.SendRegistration());
            Assert.Equal(RegistrationStatus.Trial, lr.GetRegistrationState());
            Assert.True(WizardAccepts(lr));
        }

        [Fact]
        public void AnInstallFortyDaysOldHasNoDaysLeft()
        {
            Settings.Default.RegDefaultsSet = true;
            // The install is backdated 40 days; against the 30-day trial the days left read 0, not
            // -10.
            Settings.Default.InstallTime = DateTime.Now.AddDays(-40);

            var lr = new ElretraRegistrar();
            Assert.Equal(0, lr.TrialDaysLeft);
            Assert.False(WizardAccepts(lr));
        }

        [Fact]
        public void BadSerialsAndMissingNamesAreRefused()
        {
            // "ABC-123" is refused as invalid data rather than with a communication error, so the
            // request fails before the network is reached.
            Assert.Equal(RegistrationResult.InvalidRegistrationData, Filled("ABC-123").SendRegistration());

            var noName = Filled("SYW0123");
            noName.firstName = "";
            Assert.Equal(RegistrationResult.InvalidRegistrationData, noName.SendRegistration());

            var noMail = Filled(null);
            noMail.emailAddress = "";
            Assert.Equal(RegistrationResult.InvalidRegistrationData, noMail.SendRegistration());

            // A serial number of the right form is never confirmed without the server.
            var serial = Filled("SYW0123");
            Assert.Equal(RegistrationResult.InternetCommunicationError, serial.SendRegistration());
            Assert.NotEqual(RegistrationStatus.Registered, serial.GetRegistrationState());
        }
    }
}
