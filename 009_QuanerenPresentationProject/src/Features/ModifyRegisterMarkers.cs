/*
 * Changes the size, and optionally the layer, of the register marker circles in one pattern.
 * ShowDialog finds the layer mapped to the reference tool, asks the user for a diameter, rebuilds
 * the pattern's entity list with updated fiducial circles and replaces the pattern through an
 * undoable operation. Circles that do not change are returned as the same instance. This lets the
 * rebuild tell whether anything changed and skip the replacement when nothing did.
 */
using System;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class ModifyRegisterMarkers : Feature
    {
        public ModifyRegisterMarkers(IEditor editor) : base(editor)
        {
        }

        private static Entity GetEntityWithNewRadiusAndLayer(CircleEntity entity, double radius, Layer referenceLayer)
        {
            // A radius within 0.001 of the current one counts as unchanged. The entity is then
            // returned as is when no layer is requested or it is already on that layer.
            if (Math.Abs(entity.Radius - radius) < 0.001)
            {
                if (referenceLayer == null || entity.Layer.Equals(referenceLayer))
                    return entity;
            }

            var updatedCircle = new Circle2d(entity.Center, radius, entity.Direction);

            // Otherwise the circle gets the new radius and is moved to the reference layer, if one
            // is given, keeping centre and direction.
            return entity.With(layer: referenceLayer, geometry: updatedCircle);
        }

        private static Quaneren.Core.Pattern GetPatternWithNewFiducials(Quaneren.Core.Pattern pattern, double diameter, Layer referenceLayer)
        {
            var entities = pattern.Entities.ToList();
            var updated = false;

            // Only entities recognised as fiducials are touched, and each keeps its position in
            // the list.
            for (var ii = 0; ii < entities.Count; ii++)
            {
                if (FiducialLayer.EntityIsFiducial(entities[ii], out var circle))
                {
                    // The dialog gives a diameter, so it is halved: a diameter of 4.0 becomes a
                    // radius of 2.0.
                    var updatedEntity = GetEntityWithNewRadiusAndLayer(circle, diameter / 2.0, referenceLayer);

                    // A new instance means the circle changed; the same instance is left in place.
                    if (!updatedEntity.References(entities[ii]))
                    {
                        entities[ii] = updatedEntity;
                        updated = true;
                    }
                }
            }

            // Null tells ShowDialog that no marker changed, so no replacement or report is made.
            if (!updated)
                return null;

            return pattern.With(entities: new EntityCollection(entities));
        }

        public void ShowDialog(Quaneren.Core.Pattern pattern)
        {
            if (IsBusy || NestEditor.IsBusy)
                return;

            var layerMap = new ToolMap(ProjectDefinition.Project.ToolReferences, PresentationSettingsSource.ToolCollection);
            // First throws when no tool has the Reference process type.
            var fiducialTool = PresentationSettingsSource.ToolCollection.First(t => t.ProcessType == ProcessType.Reference);
            var fiducialLayer = layerMap.GetLayer(fiducialTool);

            var updatedDiameter = ModifyRegisterMarkersDialog.ShowDialog(PresentationSettingsSource, pattern, fiducialLayer);

            // A cancelled dialog, or one that returns no diameter, changes nothing.
            if (!updatedDiameter.DialogResult || !updatedDiameter.Diameter.HasValue)
                return;

            // The fiducial layer is passed only when the user asked to move the markers to the
            // reference layer. Passing null keeps each marker on its own layer.
            var updatedPattern = GetPatternWithNewFiducials(pattern, updatedDiameter.Diameter.Value, updatedDiameter.ChangeToReference ? fiducialLayer : null);

            if (updatedPattern == null)
                return;

            ReplacePattern(pattern, updatedPattern, new ModifyRegisterMarkersReport(pattern, updatedPattern),
                GeometryResourceGeneration.New);
        }
    }

    public class ModifyRegisterMarkersReport : OperationReport
    {
        public ModifyRegisterMarkersReport(Quaneren.Core.Pattern oldPattern, Quaneren.Core.Pattern newPattern)
        {
            // The details list the pattern before and after the change.
            Details = ReportHelpers.BuildPatternIdentificationList("", new[] {oldPattern}, new[] {newPattern});
        }

        public override string Title => Resources.ModifyRegisterMarkersUndoTitle;

        public override string Description => Resources.ModifyRegisterMarkersUndoDescription;

        public override string ImageName => "Fiducial";

        public override string Details { get; }
    }
}
