using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace IxdeRio.DevTrackingTool.UI.Models.Cache
{
    /// <summary>
    /// Represents the data cached by DevTrackingTool.
    /// </summary>
    [Serializable]
    public class DevTrackingToolCache
	{
        #region Property Names
        /// <summary>
        /// Gets the property name of <b>RecentWorksheets</b>
        /// </summary>
        public const string RecentWorksheetsPropertyName = "RecentWorksheets";
        /// <summary>
        /// Gets the property name of <b>PinnedWorksheets</b>
        /// </summary>
        public const string PinnedWorksheetsPropertyName = "PinnedWorksheets";
        #endregion

        /// <summary>
        /// Recent worksheets opened in the application.
        /// </summary>
        private ObservableCollection<RecentWorksheet> recentWorksheets = null;

        /// <summary>
        /// Gets and sets the RecentWorksheets.
        /// </summary>
        [XmlArray(ElementName = "RecentWorksheets", IsNullable = true)]
        [XmlArrayItem(ElementName = "RecentWorksheet", IsNullable = false, Type = typeof(RecentWorksheet))]
        public ObservableCollection<RecentWorksheet> RecentWorksheets
        {
            // Never initialised here, so it stays null until it is set or deserialized, and
            // readers must check for null. PinnedWorksheets behaves the same. The property-name
            // constants must match these property names, since cache entries are addressed by
            // name.
            get { return recentWorksheets; }
            // Replaces the collection without raising any change notification.
            set { recentWorksheets = value; }
        }

        /// <summary>
        /// Gets and sets the recent worksheets pinned at the top of the list.
        /// </summary>
        [XmlArray(ElementName = "PinnedWorksheets", IsNullable = true)]
        [XmlArrayItem(ElementName = "RecentWorksheet", IsNullable = false, Type = typeof(RecentWorksheet))]
        public ObservableCollection<RecentWorksheet> PinnedWorksheets { get; set; }
	}
}
