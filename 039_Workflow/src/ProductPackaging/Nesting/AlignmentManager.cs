/*
 * Turns a numeric alignment layer choice into an AlignmentLayer and keeps it together with an
 * alignment direction for nesting.
 */
using System.Collections.Generic;

using Quaneren.Core;

using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Properties;

namespace Workflow.ProductPackaging.Nesting
{
    using Resources = global::Quaneren.Presentation.Core.Properties.Resources;

    public class AlignmentManager : IAlignmentManager
    {
        public AlignmentManager(int alignmentLayer, AlignmentDirection alignmentDirection)
        {
            CurrentAlignmentLayer = GetAlignmentLayer(alignmentLayer);
            AlignmentDirection = alignmentDirection;
        }

        public AlignmentLayer CurrentAlignmentLayer { get; }

        public AlignmentDirection AlignmentDirection { get; }

        /// <summary>
        /// Uses the same index as AlignmentLayers: 1 gives DefaultAlignmentLayer(0), 2 gives
        /// DefaultAlignmentLayer(1), and 0 (Off) or any other value gives null, meaning no
        /// alignment.
        /// </summary>
        public static AlignmentLayer GetAlignmentLayer(int layer)
        {
            switch (layer)
            {
                case 1:
                    return AlignmentLayer.DefaultAlignmentLayer(0);
                case 2:
                    return AlignmentLayer.DefaultAlignmentLayer(1);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Display labels in index order, so a selected position can be passed straight to
        /// GetAlignmentLayer; a new array is built on each read.
        /// </summary>
        public static IReadOnlyList<string> AlignmentLayers => new[]
        {
            Resources.Off,
            Resources.AlignmentPrimary,
            Resources.AlignmentSecondary
        };
    }
}
