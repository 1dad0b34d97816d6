using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.ThemeEditor.Resources
{
    /// <summary>
    /// Classifies resource entries and reads the colours a brush is made of.
    /// </summary>
    public static class ResourceUtilities
    {
        public static bool IsBrushResource(ResourceType resourceType)
        {
            return resourceType == ResourceType.SolidColorBrush ||
                   resourceType == ResourceType.LinearGradientBrush ||
                   resourceType == ResourceType.RadialGradientBrush;
        }

        public static bool IsBrushResource(ResourceKeyItem item)
        {
            return item != null && IsBrushResource(item.ResourceType);
        }

        /// <summary>
        /// A solid brush gives its colour, a gradient brush the colour of each stop in order; any
        /// other brush gives none.
        /// </summary>
        public static List<Color> GetColorsOfBrush(Brush brush)
        {
            switch (brush)
            {
                case SolidColorBrush solidColorBrush:
                    return new List<Color> { solidColorBrush.Color };
                case GradientBrush gradientBrush:
                    return gradientBrush.GradientStops.Select(s => s.Color).ToList();
                default:
                    return new List<Color>();
            }
        }
    }
}
