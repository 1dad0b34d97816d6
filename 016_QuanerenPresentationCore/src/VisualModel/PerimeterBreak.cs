/*
 * Holds an entity visual together with two handles, a visual handle and a break handle, set once
 * in the constructor without null checks and exposed only through read-only properties.
 */
namespace Quaneren.Presentation.Core.VisualModel
{
    public class PerimeterBreak
    {
        private readonly EntityVisual _visual;
        private readonly GeometryHandle _visualHandle;
        private readonly GeometryHandle _breakHandle;

        public PerimeterBreak(EntityVisual visual, GeometryHandle visualHandle, GeometryHandle breakHandle)
        {
            _visual = visual;
            _visualHandle = visualHandle;
            _breakHandle = breakHandle;
        }

        public EntityVisual Visual
        {
            get { return _visual; }
        }

        public GeometryHandle VisualHandle
        {
            get { return _visualHandle; }
        }

        public GeometryHandle BreakHandle
        {
            get { return _breakHandle; }
        }
    }
}
