using Microsoft.Practices.Prism.Events;
using IxdeRio.DevTrackingTool.UI.Models.Cache;

namespace IxdeRio.DevTrackingTool.UI.Events
{
    /// <summary>
    /// Defines a CompositeEvent to query open recent worksheet event.
    /// </summary>
    public class QueryRecentWorksheetOpenEvent : CompositePresentationEvent<RecentWorksheet>
    { }
}
