/*
 * Wraps a solid material pattern for editing. Width is its only value and is held and clamped by
 * PatternBase. BuildMaterialPattern returns a new SolidMaterialPattern of that width, and Pattern
 * keeps the starting one.
 */
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;

namespace Quaneren.MaterialLibrary.Editor.MaterialManagement.Patterns
{
    /// <summary>
    /// Editable solid pattern: only its width.
    /// </summary>
    public class Solid : PatternBase
    {
        public Solid(TemplateItemBase parent, SolidMaterialPattern pattern) : base(parent, pattern.Width)
        {
            Pattern = pattern;
        }

        public override MaterialPattern BuildMaterialPattern()
        {
            return new SolidMaterialPattern(Width);
        }

        public override string Name => Quaneren.Presentation.Core.Properties.Resources.MaterialPatternSolid;

        public SolidMaterialPattern Pattern { get; }
    }
}
