/*
 * Carries the single color needed to add a brush, fixed at construction.
 */
using System.Windows.Media;

namespace Quaneren.CadShotVision.Presentation.Parameters
{
    public class AddBrushParameter
    {
        public AddBrushParameter( Color color )
        {
            Color = color;
        }

        public Color Color { get; }
    }
}
