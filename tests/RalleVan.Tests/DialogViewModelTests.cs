/*
 * Checks that each dialog's view model shows the values of the model it was given, and writes the
 * user's choice back into that model. It also checks that each dialog's buttons send exactly one
 * "complete" message under the dialog's own tag. The helper Sent captures those messages by
 * listening on the shared message mediator only while one command runs. The conflict test also
 * sends a message into the view model to drive the "All" row.
 */
using System;
using System.Collections.Generic;
using Catel.IoC;
using Catel.Messaging;
using RalleVan.Models;
using RalleVan.ViewModels;
using Xunit;

namespace RalleVan.Tests
{
    /// <summary>
    /// The dialogs' inner view models, built on the model each dialog is shown with, as their
    /// controls build them: a button sends the message that closes the dialog, and the caller
    /// reads the model after ShowDialog.
    /// </summary>
    public class DialogViewModelTests
    {
        /// <summary>Runs <paramref name="action"/> and returns the messages sent under tag meanwhile.</summary>
        private static List<T> Sent<T>(string tag, Action action)
        {
            // The tests rely on the view models sending through this same default-locator mediator
            // instance.
            var mediator = ServiceLocator.Default.ResolveType<IMessageMediator>();
            var sent = new List<T>();
            Action<T> handler = sent.Add;
            // The list itself is the registered recipient, and every message of type T under this
            // tag is appended to it.
            mediator.Register(sent, handler, tag);
            try
            {
                action();
            }
            finally
            {
                // Unregistering in finally means a failing action cannot leave the handler
                // collecting messages in later tests.
                mediator.Unregister(sent, handler, tag);
            }
            // The count is how many close requests were sent, so Assert.Single requires exactly
            // one per button press.
            return sent;
        }

        [Fact]
        public void ProgramSettingsOkKeepsTheChoiceAndCancelDropsIt()
        {
            // As SettingsFlyoutViewModel fills a fresh model and reads it after ShowDialog.
            var model = new ProgramSettingsModel { SslEnabled = true, SaveSettings = false };
            var vm = new ProgramSettingsViewModel(model);
            // The checkbox is changed through the view model only, so the assertions below show
            // whether OK copies the change into the model.
            vm.SslEnabled = false;
            Assert.Single(Sent<int>("ProgramSettingsComplete", () => vm.DoOK.Execute(null)));
            Assert.True(model.SaveSettings);
            Assert.False(model.SslEnabled);

            model = new ProgramSettingsModel { SslEnabled = true, SaveSettings = false };
            vm = new ProgramSettingsViewModel(model);
            vm.SslEnabled = false;
            // Cancel also closes the dialog once, but it leaves SaveSettings false; the caller
            // takes that as the choice being dropped.
            Assert.Single(Sent<int>("ProgramSettingsComplete", () => vm.DoCancel.Execute(null)));
            Assert.False(model.SaveSettings);
        }

        [Fact]
        public void YesAndNoAreWrittenToTheModelBeforeTheDialogCloses()
        {
            var model = new MetroYesNoModel { MessageBoxTitle = "Warning", MessageBoxMessage = "Continue?" };
            var vm = new MetroYesNoViewModel(model);
            Assert.Equal("Continue?", vm.MessageBoxMessage);

            // The payload is 0 for No and 1 for Yes, and Answer is checked straight after each
            // send.
            Assert.Equal(new[] { 0 }, Sent<int>("YesNoComplete", () => vm.DoNo.Execute(null)));
            Assert.False(model.Answer);
            Assert.Equal(new[] { 1 }, Sent<int>("YesNoComplete", () => vm.DoYes.Execute(null)));
            Assert.True(model.Answer);
        }

        [Fact]
        public void MessageBoxShowsItsTextAndOkCloses()
        {
            var vm = new MetroMessageBoxViewModel(new MetroMessageBoxModel { MessageBoxTitle = "Connection Lost", MessageBoxMessage1 = "Try again." });
            Assert.Equal("Connection Lost", vm.MessageBoxTitle);
            Assert.Equal("Try again.", vm.MessageBoxMessage1);
            Assert.Single(Sent<int>("MessageComplete", () => vm.DoOK.Execute(null)));
        }

        [Fact]
        public void SyncSummaryShowsTheRunsTotalsAndOkCloses()
        {
            // Every total is a distinct value, so a field copied into the wrong property would
            // fail an assertion below.
            var model = new SyncCompleteModel { FilesSent = 3, FilesReceived = 2, BytesTransferred = 4096, Errors = 1, TransferTime = TimeSpan.FromSeconds(75) };
            var vm = new SyncCompleteViewModel(model);
            Assert.Equal(3u, vm.FilesSent);
            Assert.Equal(2u, vm.FilesReceived);
            Assert.Equal(4096ul, vm.BytesTransferred);
            Assert.Equal(1u, vm.Errors);
            Assert.Equal(TimeSpan.FromSeconds(75), vm.TransferTime);
            Assert.Single(Sent<int>("SyncDialogComplete", () => vm.DoOK.Execute(null)));
        }

        [Fact]
        public void ErrorsListShowsEachFileAsARowAndOkCloses()
        {
            var model = new ErrorsListModel();
            model.FilesInError.Add(new FileInErrorModel { FileName = "a.jpg", FilePath = "/Pictures", Error = "Access denied" });
            var vm = new ErrorsListViewModel(model);
            // Assert.Same shows that the list is shared rather than copied, so rows added to the
            // model appear in the dialog.
            Assert.Same(model.FilesInError, vm.FilesInError);

            // Each row's view is built on its FileInErrorModel.
            var row = new FileInErrorViewModel(vm.FilesInError[0]);
            Assert.Equal("a.jpg", row.FileName);
            Assert.Equal("Access denied", row.Error);
            Assert.Single(Sent<int>("ErrorsListDialogComplete", () => vm.DoOK.Execute(null)));
        }

        [Fact]
        public void AFileRowsTransferStartsAndStops()
        {
            // As SyncViewModel.OnCancel marks each listed file as no longer transferring.
            var vm = new FileViewModel(new FileModel("a.jpg", 10, "/Pictures", false));
            vm.IsTransferring = true;
            Assert.True(vm.IsTransferring);
            vm.IsTransferring = false;
            Assert.False(vm.IsTransferring);
        }

        [Fact]
        public void TheAllRowSetsEveryPairsDirectionAndOkCloses()
        {
            // The third constructor argument is the direction as an integer: the "All" row and
            // a.jpg get 0, and b.jpg gets 1.
            var model = new ConflictModel { AllPair = new ConflictPairModel(new ConflictFileModel(), new ConflictFileModel(), 0) };
            model.ConflictPairs.Add(new ConflictPairModel(new ConflictFileModel { FileName = "a.jpg" }, new ConflictFileModel { FileName = "a.jpg" }, 0));
            model.ConflictPairs.Add(new ConflictPairModel(new ConflictFileModel { FileName = "b.jpg" }, new ConflictFileModel { FileName = "b.jpg" }, 1));
            var vm = new ConflictViewModel(model);
            // This shows the mapping: b.jpg was created with 1 and reads back as Directions.Right.
            Assert.Equal(ConflictPairModel.Directions.Right, vm.ConflictPairs[1].Direction);

            // As ConflictView sends the direction picked on the "All" row.
            ServiceLocator.Default.ResolveType<IMessageMediator>().SendMessage(ConflictPairModel.Directions.Left, "ConflictDirectionChanged");
            Assert.All(model.ConflictPairs, pair => Assert.Equal(ConflictPairModel.Directions.Left, pair.Direction));
            Assert.Single(Sent<int>("ConflictDialogComplete", () => vm.DoOK.Execute(null)));
        }
    }
}
