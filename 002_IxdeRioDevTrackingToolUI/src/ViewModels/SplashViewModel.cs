/*
 * Holds the splash screen's status text for binding, and raises Disposed when the splash screen
 * should close.
 */
using System;
using IxdeRio.Wpf.Common.Mvvm.ViewModel;

namespace IxdeRio.DevTrackingTool.UI.ViewModels
{
    /// <summary>
    /// Represents the splash screen's status; disposing it closes the splash screen.
    /// </summary>
    public class SplashViewModel : ViewModelBase, IDisposable
    {
        public const string StatusTextPropertyName = "StatusText";

        private string statusText;

        public event EventHandler Disposed;

        public string StatusText
        {
            get { return statusText; }
            set
            {
                statusText = value;
                OnPropertyChanged(StatusTextPropertyName);
            }
        }

        public void Dispose()
        {
            // Copies the handler first, so that an unsubscribe between the null check and the call
            // cannot leave it null.
            EventHandler handler = Disposed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
