// Stand-in for the UI service interfaces of the MVVM library (Catel.MVVM.Services), which no
// registry serves. Names no WPF type; the implementations are in their own files.
using System;

namespace Catel.MVVM.Services
{
    /// <summary>Shows the view that belongs to a view model.</summary>
    public interface IUIVisualizerService
    {
        /// <summary>
        /// Shows the view of <paramref name="viewModel"/> as a modal dialog and returns its
        /// DialogResult; <paramref name="completedProc"/>, if given, runs after it closes.
        /// </summary>
        bool? ShowDialog(IViewModel viewModel, EventHandler completedProc = null);
    }

    /// <summary>A busy indicator with a status text.</summary>
    public interface IPleaseWaitService
    {
        void Show(string status);

        void UpdateStatus(string status);

        /// <summary>May be called from any thread, and when nothing is shown.</summary>
        void Hide();
    }
}
