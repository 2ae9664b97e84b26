using System;
using System.Xml.Serialization;

namespace IxdeRio.DevTrackingTool.UI.Models
{
    /// <summary>
    /// Represents a task of a day and the total time spent on it.
    /// </summary>
    [Serializable]
    public class TaskExecutionSummary
    {
        public string Task { get; set; }

        [XmlIgnore]
        public TimeSpan TotalTime { get; set; }

        [XmlElement(ElementName = "TotalTime")]
        public long TotalTimeTicks
        {
            get { return TotalTime.Ticks; }
            set { TotalTime = new TimeSpan(value); }
        }
    }
}
