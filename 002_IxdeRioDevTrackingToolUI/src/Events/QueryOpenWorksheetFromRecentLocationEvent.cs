using Microsoft.Practices.Prism.Events;

namespace IxdeRio.DevTrackingTool.UI.Events
{
    /// <summary>
    /// Defines a CompositeEvent to query opening a worksheet from a recent location (the folder's path).
    /// </summary>
    public class QueryOpenWorksheetFromRecentLocationEvent : CompositePresentationEvent<string>
    { }
}
