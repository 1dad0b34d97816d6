/*
 * Wraps a generated element together with the plottable entity it came from. The parent entity is
 * optional and stays null when it is not supplied.
 */
using System.Diagnostics;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.MotionControl.Engine.Elements;

namespace Quaneren.MotionControl.Engine.ElementGeneration
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class MotionElement
    {
        public MotionElement(Element element, PlottableEntity parentEntity = null)
        {
            Element = element;
            ParentEntity = parentEntity;
        }

        public Element Element { get; }
        public PlottableEntity ParentEntity { get; }
    }
}
