/*
 * Bundles one material's nesting choices: material id, presets, default nest width and height, and
 * the alignment manager. It keeps the presets collection it is given, so later changes to that
 * collection show up here.
 */
using System.Collections.Generic;
using Quaneren.Nesting.Forge;

namespace Workflow.ProductPackaging.Nesting
{
    public class NestingDataContainer
    {
        public NestingDataContainer(string materialId,
            ICollection<NestPreset> nestPresets,
            double defaultNestWidth,
            double defaultNestHeight,
            AlignmentManager alignmentManager)
        {
            MaterialId = materialId;
            NestPresets = nestPresets;
            DefaultNestWidth = defaultNestWidth;
            DefaultNestHeight = defaultNestHeight;
            AlignmentManager = alignmentManager;
        }

        public string MaterialId { get; }
        public ICollection<NestPreset> NestPresets { get; }
        public double DefaultNestWidth { get; }
        public double DefaultNestHeight { get; }
        public AlignmentManager AlignmentManager { get; }
    }
}
