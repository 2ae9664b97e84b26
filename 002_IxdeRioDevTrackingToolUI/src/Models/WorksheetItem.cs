using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace IxdeRio.DevTrackingTool.UI.Models
{
    /// <summary>
    /// Base class of everything a worksheet holds: notifies its property changes
    /// and marks the open worksheet dirty whenever it changes.
    /// </summary>
    [Serializable]
    public abstract class WorksheetItem : INotifyPropertyChanged
    {
        /// <summary>
        /// The worksheet that item changes mark dirty; null while change notification is deactivated.
        /// </summary>
        internal static TrackingWorksheet ChangedWorksheet;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Marks the open worksheet dirty.
        /// </summary>
        protected void OnWorksheetItemChanged()
        {
            if (ChangedWorksheet != null)
                ChangedWorksheet.IsDirty = true;
        }

        /// <summary>
        /// Moves the collection-changed subscription from an old collection to a new one.
        /// </summary>
        protected void TrackCollection(INotifyCollectionChanged oldCollection, INotifyCollectionChanged newCollection)
        {
            if (oldCollection != null)
                oldCollection.CollectionChanged -= OnTrackedCollectionChanged;
            if (newCollection != null)
                newCollection.CollectionChanged += OnTrackedCollectionChanged;
        }

        protected virtual void OnTrackedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnWorksheetItemChanged();
        }
    }
}
