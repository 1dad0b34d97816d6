using System.Windows.Input;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.GeometryBuilders.Texts
{
    internal sealed partial class BarcodeHandleBuilder
    {
        /// <summary>
        /// The center handle moves the item with MutateCenter; the entity it creates is the same
        /// item at the new center.
        /// </summary>
        private GeometryHandle BuildCenterHandle()
        {
            return new GeometryHandle(Visual, BarcodeHandleProperty.Center, GeometryPointType.Center, -1, _entity.Center,
                MakeRectangleShape(GeometryHandle.DefaultSize, _entity.Center, _host, "StartHandleFillBrush", "StartHandleStrokeBrush"),
                MakeRectangleCursorShape(_entity.Center, Cursors.SizeAll), null,
                MutateCenter, _entity.WithCenter, true, false);
        }
    }
}
