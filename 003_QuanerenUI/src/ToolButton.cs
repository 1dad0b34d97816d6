/*
 * WPF Button subclass that adds no members or behavior.
 */
namespace Quaneren.UI
{
    using System.Windows.Controls;

    public class ToolButton : Button
    {
    }
}
