// Stand-in for Fluent.Ribbon's Fluent.Button (not served here): a plain WPF button.
namespace Fluent
{
    public class Button : System.Windows.Controls.Button
    {
    }
}
