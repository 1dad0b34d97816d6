// Stand-in for the Actipro Side enumeration, which no registry serves: the edge a tool window is
// docked or auto-hidden at.
namespace ActiproSoftware.Windows.Controls.Docking
{
    public enum Side
    {
        Left,
        Top,
        Right,
        Bottom,
    }
}
