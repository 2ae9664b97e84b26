using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using IxdeRio.DevTrackingTool.UI.ViewModels;

namespace IxdeRio.DevTrackingTool.UI.Views
{
    /// <summary>
    /// The splash screen, shown on a thread of its own so that it paints while the main thread works.
    /// </summary>
    public partial class SplashView : Window
    {
        public SplashView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the splash screen; disposing the returned view model closes it.
        /// </summary>
        public static SplashViewModel ShowSplash()
        {
            SplashViewModel viewModel = new SplashViewModel();
            ManualResetEvent shown = new ManualResetEvent(false);

            Thread splashThread = new Thread(() =>
            {
                SplashView view = new SplashView { DataContext = viewModel };
                viewModel.Disposed += (sender, e) => view.Dispatcher.BeginInvoke(new Action(() =>
                {
                    view.Close();
                    view.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                }));
                view.Show();
                shown.Set();
                Dispatcher.Run();
            });
            splashThread.SetApartmentState(ApartmentState.STA);
            splashThread.IsBackground = true;
            splashThread.Start();

            shown.WaitOne();
            shown.Dispose();
            return viewModel;
        }
    }
}
