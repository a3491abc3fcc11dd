namespace RalleVan.Controls
{
    /// <summary>
    /// One device tile on the device page. Its view model is a MyDeviceViewModel over the
    /// MyDeviceModel it is given as DataContext; the page takes its mouse events.
    /// </summary>
    public partial class MyDeviceView : Catel.Windows.Controls.UserControl
    {
        public MyDeviceView()
        {
            InitializeComponent();
        }
    }
}
