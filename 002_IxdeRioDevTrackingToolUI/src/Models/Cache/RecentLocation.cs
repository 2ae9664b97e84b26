using System;
using System.IO;

namespace IxdeRio.DevTrackingTool.UI.Models.Cache
{
    /// <summary>
    /// Represents the folder of a recent worksheet; locations are equal when their folders are.
    /// </summary>
    public class RecentLocation
    {
        public RecentLocation(string fullPath)
        {
            Location = Path.GetDirectoryName(fullPath);
        }

        public string Location { get; private set; }

        public override bool Equals(object obj)
        {
            RecentLocation other = obj as RecentLocation;
            return other != null && string.Equals(Location, other.Location, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return Location == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Location);
        }
    }
}
