/*
 * Two-value search direction choice: Left or Right.
 */
namespace IxdeRio.Core.Text
{
    public enum CtrlGapSearchDirection
    {
        Left,

        Right
    }
}
