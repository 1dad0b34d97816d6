/*
 * Bundles a material template, a nest index and a copy into one immutable object; all three are
 * set once and exposed read-only.
 */
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Presentation.Core.Data {
    public class CopyContainer {
        public CopyContainer(MaterialTemplate materialTemplate, int nestIndex, Copy copy) {
            MaterialTemplate = materialTemplate;
            NestIndex = nestIndex;
            Copy = copy;
        }

        public MaterialTemplate MaterialTemplate { get; }
        public int NestIndex { get; }
        public Copy Copy { get; }
    }
}
