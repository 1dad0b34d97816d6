/*
 * Supplies the spline-specific parts of the properties panel used when several spline entities are
 * edited together: the header text from resources, the image name "Spline", and no geometry
 * component, since Geometry returns null. The constructor passes the editor and the entity list to
 * ConsolidatedElementProperties unchanged.
 */
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Spline
{
    [Obfuscation(Exclude = true)]
    public class ConsolidatedSplineProperties : ConsolidatedElementProperties
    {
        #region Constructors and Destructors
        public ConsolidatedSplineProperties(IEditor editor, List<Entity> entities)
            : base(editor, entities)
        { }
        #endregion

        #region Header
        public override string Header => Resources.SplinePropertiesLabel;
        #endregion

        #region ImageName
        public override string ImageName => "Spline";
        #endregion

        #region GeometryComponent
        public override ConsolidatedElementGeometry Geometry => null;
        #endregion
    }
}
