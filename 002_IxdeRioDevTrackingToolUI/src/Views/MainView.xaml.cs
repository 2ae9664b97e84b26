using System.Windows;

namespace IxdeRio.DevTrackingTool.UI.Views
{
    /// <summary>
    /// The main window: the backstage and the open worksheet.
    /// </summary>
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
