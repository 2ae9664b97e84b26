/*
 * Three default-selection choices for auto-completion: first in list, last in list, or null.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

#endregion

namespace IxdeRio.Wpf.Controls.Text;

public enum AutoCompletionDefaultSelectionMode
{
    FirstInList,
    LastInList,
    Null,
}
