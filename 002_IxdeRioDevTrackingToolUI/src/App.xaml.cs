using System.Windows;
using Microsoft.Practices.Prism.Events;

namespace IxdeRio.DevTrackingTool.UI
{
    /// <summary>
    /// The Dev Tracking Tool application; Program.Main starts it.
    /// </summary>
    public partial class App : Application
    {
        private static readonly EventAggregator eventAggregator = new EventAggregator();

        /// <summary>
        /// Gets the aggregator through which the view models publish and subscribe events.
        /// </summary>
        public static EventAggregator EventAggregator
        {
            get { return eventAggregator; }
        }
    }
}
