// Stand-in for the Actipro ribbon Button and StackPanel, which no registry serves: the plain WPF
// button and stack panel, under the ribbon's names.
namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    public class Button : System.Windows.Controls.Button
    {
    }

    public class StackPanel : System.Windows.Controls.StackPanel
    {
    }
}
