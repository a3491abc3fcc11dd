/*
 * Drives the registration dialog's view model through a refused close, an accepted close and a
 * cancel. It counts the "RegistrationComplete" messages and checks what each step writes into the
 * model. English dictionaries are loaded first so that the prompt text can be compared word for
 * word.
 */
using Catel.IoC;
using Catel.Messaging;
using RalleVan.Models;
using RalleVan.ViewModels;
using Xunit;

namespace RalleVan.Tests
{
    /// <summary>
    /// The registration dialog's view model on the model WizardWindow hands it: the dialog closes
    /// on "RegistrationComplete", and the wizard reads Cancelled from the model.
    /// </summary>
    [Collection("LanguageContext")]
    public class RegistrationViewModelTests
    {
        /// <summary>
        /// This counts the close requests received, and it is checked after each command.
        /// </summary>
        private int completions;

        private void OnComplete(int unused)
        {
            completions++;
        }

        [Fact]
        public void CloseChecksTheFieldsAndCancelMarksTheModel()
        {
            // The English dictionary is needed because the expected prompt below is English text.
            TestDictionaries.UseEnglish();
            var mediator = ServiceLocator.Default.ResolveType<IMessageMediator>();
            mediator.Register<int>(this, OnComplete, "RegistrationComplete");
            try
            {
                var model = new RegistrationModel();
                var vm = new RegistrationViewModel(model);

                // With every field empty, Close sends nothing, turns the prompt red and asks for
                // the first name.
                vm.DoClose.Execute(null);
                Assert.Equal(0, completions);
                Assert.Equal("Red", vm.ForegroundColor);
                Assert.Equal("Please enter your first name.", vm.EnterMsg);

                vm.FirstName = "Ann";
                vm.LastName = "Lee";
                vm.Email = "ann@example.com";
                // Once the name and email are filled in, Close sends one message and copies the
                // values into the model with Cancelled false.
                vm.DoClose.Execute(null);
                Assert.Equal(1, completions);
                Assert.False(model.Cancelled);
                Assert.Equal("Ann", model.FirstName);

                // Cancel sends the same completion message, so only model.Cancelled tells the
                // wizard which button closed the dialog.
                vm.DoCancel.Execute(null);
                Assert.Equal(2, completions);
                Assert.True(model.Cancelled);
            }
            finally
            {
                // The handler is removed in finally so that the counter cannot pick up messages
                // from other tests.
                mediator.Unregister<int>(this, OnComplete, "RegistrationComplete");
            }
        }
    }
}
