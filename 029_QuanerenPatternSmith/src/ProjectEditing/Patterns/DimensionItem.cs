/*
 * Immutable record pairing a name with an old and a new number, all set once in the constructor
 * and exposed through get-only properties.
 */
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
    public class DimensionItem
    {
        public DimensionItem ( string name, double oldValue, double newValue )
        {
            Name = name;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string Name                      { get; }
        public double OldValue                  { get; }
        public double NewValue                  { get; }
    }
}
