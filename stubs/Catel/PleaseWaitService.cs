// Stand-in for the busy-indicator service of the MVVM library (Catel.MVVM.Services), which no
// registry serves: a small topmost window with the status text.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Catel.MVVM.Services
{
    /// <summary>
    /// Every call runs on the application's UI thread: at once when made there, else queued on its
    /// dispatcher, so it works from any thread. With no application it does nothing; Hide with
    /// nothing shown does nothing.
    /// </summary>
    public class PleaseWaitService : IPleaseWaitService
    {
        private Window window;
        private TextBlock text;

        public void Show(string status)
        {
            Run(() =>
            {
                if (window == null)
                {
                    text = new TextBlock { Margin = new Thickness(24, 16, 24, 16) };
                    window = new Window
                    {
                        Content = new Border { Child = text, BorderThickness = new Thickness(1), BorderBrush = SystemColors.ActiveBorderBrush },
                        WindowStyle = WindowStyle.None,
                        ResizeMode = ResizeMode.NoResize,
                        SizeToContent = SizeToContent.WidthAndHeight,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        ShowInTaskbar = false,
                        Topmost = true,
                    };
                    window.Show();
                }
                text.Text = status;
            });
        }

        public void UpdateStatus(string status)
        {
            Run(() =>
            {
                if (text != null)
                    text.Text = status;
            });
        }

        public void Hide()
        {
            Run(() =>
            {
                if (window != null)
                    window.Close();
                window = null;
                text = null;
            });
        }

        private static void Run(Action action)
        {
            var application = Application.Current;
            if (application == null)
                return;
            if (application.Dispatcher.CheckAccess())
                action();
            else
                application.Dispatcher.BeginInvoke(action);
        }
    }
}
