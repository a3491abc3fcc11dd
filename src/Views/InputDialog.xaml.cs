/*
 * A dialog that exposes a message and an input text as bindable properties which raise change
 * notifications. It closes as accepted when its button is clicked.
 */
using System.Windows;
using System.Windows.Controls;



using RalleVan.Controls;


using Microsoft.Win32;
using MahApps.Metro.Controls;





namespace RalleVan.Views
{
    /// <summary>
    /// Interaction logic for InputDialog.xaml
    /// </summary>
    public partial class InputDialog : MetroWindow, System.ComponentModel.INotifyPropertyChanged
    {



        private string message;

        public string Message
        {
            get { return this.message; }
            // Notifies on every assignment, even when the value is unchanged.
            set
            {
                message = value;
                OnPropertyChanged("Message");
            }
        }


        private string inputText;

        public string InputText 
        {
            get { return this.inputText; }
            set
            {
                inputText = value;
                OnPropertyChanged("InputText");
            }
        }


        public InputDialog()
        {
            InitializeComponent();
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes ShowDialog
            // return true.
            this.DialogResult = true;
        }



        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;



        // Create the OnPropertyChanged method to raise the event 
        private void OnPropertyChanged(string propertyName)
        {




            // The event is null when nothing is subscribed, so it is raised only when a handler
            // exists.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
    }
}
