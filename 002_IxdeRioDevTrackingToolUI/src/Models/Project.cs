/*
 * Holds a named project of the worksheet; setting the name raises PropertyChanged and marks the
 * open worksheet dirty.
 */
using System;

namespace IxdeRio.DevTrackingTool.UI.Models
{
    /// <summary>
    /// Represents a project of the worksheet.
    /// </summary>
    [Serializable]
    public class Project : WorksheetItem
    {
        public const string NamePropertyName = "Name";

        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged(NamePropertyName); OnWorksheetItemChanged(); }
        }
    }
}
