using Fluent;
using System.Windows;
using System.Windows.Controls;

namespace IxdeRio.DevTrackingTool.UI.Controls
{
    /// <summary>
    /// Represents a custom button in Backstage toolbar.
    /// </summary>
    public class BackstageButton : Fluent.Button
    {
        /// <summary>
        /// Initializes a new instance of the <b>BackstageButton</b> class.
        /// </summary>
        public BackstageButton()
            : base()
        {

        }
    }
}
