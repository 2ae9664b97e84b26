using System;
using System.Xml.Serialization;

namespace IxdeRio.DevTrackingTool.UI.Models.Cache
{
    /// <summary>
    /// Represents a recently saved or opened worksheet, cached as the attributes of one element.
    /// </summary>
    [Serializable]
    public class RecentWorksheet
    {
        public RecentWorksheet()
        {
        }

        public RecentWorksheet(string fullPath)
        {
            FullPath = fullPath;
        }

        [XmlAttribute]
        public string FullPath { get; set; }

        /// <summary>
        /// Gets or sets whether the worksheet is pinned, that is, in the cache's pinned worksheets.
        /// </summary>
        [XmlIgnore]
        public bool IsPinned { get; set; }
    }
}
