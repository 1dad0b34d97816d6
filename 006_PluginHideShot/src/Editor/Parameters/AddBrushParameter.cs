/*
 * Immutable parameter object that carries the single WPF color for adding a brush.
 */
using System.Windows.Media;

namespace Plugin.HideShot.Editor.Parameters
{
    public class AddBrushParameter
    {
        public AddBrushParameter(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }
}
