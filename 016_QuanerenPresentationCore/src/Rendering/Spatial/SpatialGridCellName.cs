/*
 * Holds a cell display name, using a localized placeholder for blank input. GetShortIdentifier
 * returns the first five characters of a Guid's default string, uppercased.
 */
using System;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Rendering.Spatial
{
    public class SpatialGridCellName : ObservableObject
    {
        public SpatialGridCellName(string name)
        {
            Name = string.IsNullOrWhiteSpace(name) ? Properties.Resources.NoNameInBrackets : name;
        }

        public string Name { get; }

        public static string GetShortIdentifier(Guid id)
        {
            return id.ToString().Substring(0, 5).ToUpper();
        }
    }
}
