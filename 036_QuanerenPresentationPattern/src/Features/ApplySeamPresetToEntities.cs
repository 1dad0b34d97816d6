/*
 * Replaces each selected continuous entity with a copy that carries a seam built from a chosen
 * preset, and records the change with a report so it can be undone. The parameterless Execute
 * refuses to run, so callers use Execute(SeamPreset). That method checks CanExecute again, keeps
 * only the ContinuousEntity items of the real or virtual selection, and rebuilds each one through
 * GetEntityWithSeamPreset. It then hands the old and new lists to ReplaceEntities in a single
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Pattern.Elements.Shared;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Core;

namespace Quaneren.Presentation.Pattern.Features
{
    public class ApplySeamPresetToEntities : Feature
    {
        public ApplySeamPresetToEntities(IEditor editor)
            : base(editor)
        {
        }

        /// <summary>
        /// The result is true only while idle with at least one continuous entity selected.
        /// CanExecuteChanged fires only when the result differs from the stored last state, so
        /// repeated polling stays quiet.
        /// </summary>
        public override bool CanExecute()
        {
            var result = IsIdle && EntityVisuals.GetRealOrVirtualSelectedInteractive().Any(e => e is ContinuousEntity);
            if (result != LastCanExecuteState)
            {
                LastCanExecuteState = result;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }

            return result;
        }

        /// <summary>
        /// A preset is required, so this entry point always throws.
        /// </summary>
        public override object Execute()
        {
            throw new NotSupportedException("Executing this feature normally is not supported. Use an override.");
        }

        /// <summary>
        /// The entity keeps its own layer only when that layer's tool has a marking process;
        /// otherwise it moves to the reference layer. The new seam goes on the layer mapped to the
        /// preset's tool.
        /// </summary>
        private Entity GetEntityWithSeamPreset(ContinuousEntity entity, SeamPreset preset)
        {
            var seamStyles = SeamProperties.GetSeamStyles(this, entity);            
            var actualProcessLayer = EditingSource.ToolMap[entity.Layer].ProcessType.IsMarkingProcess() ? entity.Layer : EditingSource.ReferenceLayer;
            // The two seam styles read for this entity are passed in order as the third and fourth
            // Seam arguments.
            var seam = new Seam(EditingSource.ToolMap.GetLayer(preset.SelectedTool), preset.Width, seamStyles.Item1, seamStyles.Item2);

            return entity.With(actualProcessLayer, seam);
        }

        public void Execute(SeamPreset preset)
        {
            if (!CanExecute())
            {
                return;
            }

            // The selection is read again after CanExecute; an empty selection returns without
            // recording anything.
            var selectedEntities = EntityVisuals.GetRealOrVirtualSelectedInteractive();
            if (!selectedEntities.Any())
            {
                return;
            }

            // Both lists are materialized, so the report and ReplaceEntities see the same items,
            // and updatedEntities[i] is built from selectedContinuousEntities[i].
            var selectedContinuousEntities = selectedEntities.Where(e => e is ContinuousEntity).ToList().AsReadOnly();
            var updatedEntities = selectedContinuousEntities.Select(e => GetEntityWithSeamPreset((ContinuousEntity)e, preset)).ToList().AsReadOnly();

            if (updatedEntities.Count == 0)
            {
                return;
            }

            ReplaceEntities(selectedContinuousEntities, updatedEntities, new ApplySeamPresetToEntitiesReport(preset, selectedContinuousEntities, updatedEntities));
        }

        public override event EventHandler CanExecuteChanged;
    }

    public class ApplySeamPresetToEntitiesReport : OperationReport
    {
        /// <summary>
        /// For a tool named Pen and a width of 2.5, the header is "Tool: Pen\nWidth: 2.5\n",
        /// followed by the old and new entity identification list.
        /// </summary>
        public ApplySeamPresetToEntitiesReport(SeamPreset preset, IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities)
            : base(null, null)
        {
            var details = "Tool: " + preset.SelectedTool.Name + "\n";
            details += $"Width: {preset.Width}\n";

            Details = EntityReportHelpers.BuildEntityIdentificationList(details, oldEntities, newEntities);
        }

        public override string Title => Resources.ApplySeamPresetUndoTitle;

        public override string Description => Resources.ApplySeamPresetUndoDescription;

        public override string ImageName => "Seams";

        public override string Details { get; }
    }
}
