namespace IxdeRio.DevTrackingTool.UI.Entities
{
    /// <summary>
    /// Represents what the main window shows: the backstage or the worksheet.
    /// </summary>
    public enum BackstageTab
    {
        Backstage,
        Worksheet
    }
}
