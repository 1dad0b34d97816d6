/*
 * A named marker whose text form is the name after a fixed "Rendering Group: " prefix; the name
 * may be null.
 */
namespace Quaneren.Presentation.Core.Editors
{
    public class RenderingGroup
    {
        public RenderingGroup(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString()
        {
            return "Rendering Group: " + Name;
        }
    }
}
