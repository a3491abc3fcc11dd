// Stand-in for the MahApps.Metro window library, which no registry serves: the window with its
// command buttons and flyouts, the flyout and the toggle switch the program's XAML uses. Their look
// is in Themes/Generic.xaml.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A window that shows its <see cref="WindowCommands"/> above the top-right corner of its
    /// content and each open <see cref="Flyout"/> on the right, over the content.
    /// </summary>
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty WindowCommandsProperty = DependencyProperty.Register(
            "WindowCommands", typeof(WindowCommands), typeof(MetroWindow));

        static MetroWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MetroWindow), new FrameworkPropertyMetadata(typeof(MetroWindow)));
        }

        public MetroWindow()
        {
            Flyouts = new ObservableCollection<Flyout>();
        }

        /// <summary>The buttons shown at the top right.</summary>
        public WindowCommands WindowCommands
        {
            get { return (WindowCommands)GetValue(WindowCommandsProperty); }
            set { SetValue(WindowCommandsProperty, value); }
        }

        /// <summary>The flyouts, in the order the XAML declares them.</summary>
        public ObservableCollection<Flyout> Flyouts { get; }
    }

    /// <summary>The buttons of a <see cref="MetroWindow"/>, laid out in a row.</summary>
    public class WindowCommands : ItemsControl
    {
        static WindowCommands()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var template = new ItemsPanelTemplate(panel);
            template.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(WindowCommands), new FrameworkPropertyMetadata(template));
        }
    }

    /// <summary>Where a flyout opens; the program only uses the right side.</summary>
    public enum Position
    {
        Right
    }

    /// <summary>A panel with a header, shown over the window's content while it is open.</summary>
    public class Flyout : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(string), typeof(Flyout));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(Flyout), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            "Position", typeof(Position), typeof(Flyout), new FrameworkPropertyMetadata(Position.Right));

        static Flyout()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Flyout), new FrameworkPropertyMetadata(typeof(Flyout)));
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public Position Position
        {
            get { return (Position)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }
    }

    /// <summary>An on/off switch: a check box (a ToggleButton) with its IsChecked state.</summary>
    public class ToggleSwitch : CheckBox
    {
    }
}

namespace MahApps.Metro.Native
{
    /// <summary>Placeholder: the program imports this namespace but uses nothing in it.</summary>
    public static class NativeMethods
    {
    }
}
