/*
 * Two-value orientation choice: Horizontal or Vertical.
 */
namespace IxdeRio.Core.Mvc3.Controllers
{
    public enum LineDirection
    {
        Horizontal,

        Vertical
    }
}
