/*
 * Entry point that builds the WPF application, shows a splash screen while the main window and its
 * view model are created, disposes the splash, and then runs the application with that window.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Fluent;
using Microsoft.Win32;
using IxdeRio.DevTrackingTool.UI.ViewModels;
using IxdeRio.DevTrackingTool.UI.Views;

namespace IxdeRio.DevTrackingTool.UI
{
    public static class Program
    {
        /// <summary>
        /// WPF requires the UI thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            App app = new UI.App();
            app.InitializeComponent();

            MainView mainView = null;
            using (SplashViewModel splashViewModel = SplashView.ShowSplash())
            {
                splashViewModel.StatusText = "Initializing...";
                // Fixed pauses block this thread while the splash is up, so startup takes at least
                // 2.5 seconds.
                Thread.Sleep(2000);
                mainView = new MainView();
                MainViewModel mainViewModel = new MainViewModel();
                mainView.DataContext = mainViewModel;

                splashViewModel.StatusText = "Initialized";
                Thread.Sleep(500);
            }

            app.Run(mainView);
        }
    }
}
