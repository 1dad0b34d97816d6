using System;
using Quaneren.Core;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;

namespace Quaneren.MaterialLibrary.Editor.MaterialManagement.Patterns
{
    /// <summary>
    /// Editable copy of a material's pattern; the concrete classes hold the values of one pattern
    /// type and build a new pattern from them.
    /// </summary>
    public abstract class PatternBase : ObservableObject
    {
        private double _width;

        protected PatternBase(TemplateItemBase parent, double width)
        {
            Parent = parent;
            _width = width;
        }

        public TemplateItemBase Parent { get; }

        public abstract string Name { get; }

        public double Width
        {
            get => _width;
            // A pattern width must be positive, so 0 or a negative value is stored as 0.01.
            set => Set(() => Width, ref _width, Math.Max(.01, value));
        }

        public abstract MaterialPattern BuildMaterialPattern();

        /// <summary>
        /// The editable pattern for the material pattern; null for a pattern type that has none.
        /// </summary>
        public static PatternBase MakeContext(TemplateItemBase parent, MaterialPattern pattern)
        {
            switch (pattern)
            {
                case SolidMaterialPattern solid:
                    return new Solid(parent, solid);
                case SingleStripeMaterialPattern singleStripes:
                    return new SingleStripes(parent, singleStripes);
                case AlternatingStripeMaterialPattern alternatingStripes:
                    return new AlternatingStripes(parent, alternatingStripes);
                case VerticalStripeMaterialPattern verticalStripes:
                    return new VerticalStripes(parent, verticalStripes);
                case PlaidMaterialPattern plaids:
                    return new Plaids(parent, plaids);
                default:
                    return null;
            }
        }
    }
}
