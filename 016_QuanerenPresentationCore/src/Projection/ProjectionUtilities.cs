using System;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Core.Projection
{
    public static class ProjectionUtilities
    {
        /// <summary>
        /// The text shown on a piece to tell where it is picked up: its bin id, else its order id, else
        /// its placement group's display text, else the pattern's name. The fill colour type tells which
        /// one was taken. The text is cut to the projector's display character count when that is set.
        /// </summary>
        public static string PickupGroupText(Pattern pattern, PlacementGroups placementGroups, IProjectorSettings settings, ref ProjectionFillColorType fillColorType)
        {
            if (pattern == null)
                throw new ArgumentNullException(nameof(pattern));

            string text;
            var properties = pattern.ExtendedPatternProperties;

            if (properties != null && !string.IsNullOrWhiteSpace(properties.BinId))
            {
                fillColorType = ProjectionFillColorType.BinId;
                text = properties.BinId;
            }
            else if (properties != null && !string.IsNullOrWhiteSpace(properties.OrderId))
            {
                fillColorType = ProjectionFillColorType.OrderId;
                text = properties.OrderId;
            }
            else if (placementGroups != null && pattern.Group != Guid.Empty && placementGroups.Project.PatternGroups.ContainsKey(pattern.Group))
            {
                fillColorType = ProjectionFillColorType.Group;
                text = placementGroups.GetGroupDisplayText(pattern.Group);
            }
            else
            {
                fillColorType = ProjectionFillColorType.Copy;
                text = pattern.Name ?? string.Empty;
            }

            if (settings != null && settings.ProjectionDisplayCharacters > 0 && text.Length > settings.ProjectionDisplayCharacters)
                text = text.Substring(0, settings.ProjectionDisplayCharacters);

            return text;
        }
    }
}
