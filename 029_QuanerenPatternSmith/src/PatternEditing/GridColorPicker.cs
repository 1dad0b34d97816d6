/*
 * Pairs a heading text with its own GridColorProperties instance for binding, and passes focus
 * requests on to those properties.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.PatternSmith.PatternEditing;

public class GridColorPicker : ObservableObject
{
    public GridColorPicker(string heading)
    {
        Heading = heading;
        Properties = new GridColorProperties();
    }

    public string Heading { get; }

    public GridColorProperties Properties { get; }

    public void Focus()
    {
        Properties.Focus();
    }
}
