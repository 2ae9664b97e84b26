/*
 * Finds a descendant of a requested type in a WPF visual tree, depth first: each child is tested
 * and then searched before its next sibling. A null start or no match gives null.
 */
#region Using Directives

using System.Windows;
using System.Windows.Media;

#endregion

namespace IxdeRio.Wpf.Common.Extensions;

public static class DependencyObjectExtensions
{
    /// <summary>
    /// Finds the first visual descendant of the given type, depth first.
    /// </summary>
    public static T FindVisualChildByType<T>(this DependencyObject parent)
        where T : DependencyObject
    {
        if (parent == null)
            return null;

        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            DependencyObject child = VisualTreeHelper.GetChild(parent, i);
            // The parent itself is never tested, only its descendants.
            T found = child as T ?? child.FindVisualChildByType<T>();
            if (found != null)
                return found;
        }

        return null;
    }
}
