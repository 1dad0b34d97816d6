/*
 * Specializes a material template for roll stock by adding a required MaterialPattern, which also
 * gives a roll its width. Each With method and Clone builds a new RollTemplate from this one's
 * values with one value replaced, so existing templates do not change. GetDefaultInstance turns
 * the template into a RollInstance, and equality adds the pattern to the base comparison.
 */
using System;
using System.Runtime.Serialization;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Core.Nesting.Materials
{
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    [System.Runtime.Serialization.DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    public class RollTemplate : MaterialTemplate
    {
        /// <summary>
        /// This field is set only in the constructor, which refuses null.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "MaterialPattern")]
        private readonly MaterialPattern _pattern;

        public RollTemplate(string materialId,
            NonnegativeDouble copySpacing, NonnegativeDouble edgeSpacing,
            PositiveDouble maxCutSpeed, PositiveDouble maxPlotSpeed,
            MaterialPattern pattern,
            string friendlyName,
            HSLColor color,
            double cost, MaterialUnit unit,
            PowerLevelSettings powerLevelSettings,            
            bool isHideMaterial)
            : base(materialId, copySpacing, edgeSpacing, maxCutSpeed, maxPlotSpeed, friendlyName, color, cost, unit, powerLevelSettings, isHideMaterial)
        {
            // A null pattern throws ArgumentException, and the debugger breaks first only when one
            // is attached.
            if (pattern == null)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw new System.ArgumentException("MaterialPattern cannot be null", "pattern");
            }

            _pattern = pattern;
        }

        public MaterialPattern Pattern
        {
            get { return _pattern; }
        }

        /// <summary>
        /// The pattern object is shared with the new template, not cloned, while the color goes
        /// through the base constructor's Clone.
        /// </summary>
        public override MaterialTemplate WithMaterialId(string materialId)
        {
            return new RollTemplate(materialId, 
                                    this.CopySpacing, this.EdgeSpacing, 
                                    this.MaxCutSpeed, this.MaxPlotSpeed,
                                    this.Pattern,
                                    this.FriendlyName, 
                                    this.Color, 
                                    this.Cost, this.Unit, this.PowerSettings, this.IsHideMaterial);
        }

        /// <summary>
        /// Creates a new <see cref="RollTemplate"/> with the specified <see cref="MaterialPattern"/>.
        /// </summary>
        public virtual MaterialTemplate WithPattern(MaterialPattern materialPattern)
        {
            // Like the other With methods, this keeps every other value and shares the power
            // settings object.
            return new RollTemplate(this.MaterialId,
                CopySpacing, 
                EdgeSpacing,
                MaxCutSpeed, 
                MaxPlotSpeed, materialPattern, this.FriendlyName, this.Color, this.Cost, this.Unit, this.PowerSettings, this.IsHideMaterial);
        }

        /// <summary>
        /// Creates a new <see cref="RollTemplate"/> with the specified friendly name.
        /// </summary>
        public override MaterialTemplate WithName(string name)
        {
            return new RollTemplate(this.MaterialId,
                                    this.CopySpacing,this.EdgeSpacing,
                                    this.MaxCutSpeed, this.MaxPlotSpeed, this.Pattern, name, this.Color, this.Cost, this.Unit, this.PowerSettings, this.IsHideMaterial);
        }

        public override MaterialTemplate WithColor(HSLColor color)
        {
            return new RollTemplate(this.MaterialId,
                                    this.CopySpacing,this.EdgeSpacing,
                                    this.MaxCutSpeed, this.MaxPlotSpeed, this.Pattern, this.FriendlyName, color, this.Cost, this.Unit, this.PowerSettings, this.IsHideMaterial);
        }

        /// <summary>
        /// Copy spacing is kept. The new edge spacing reaches MaterialInstance.EdgeSpacing of any
        /// instance built on the result.
        /// </summary>
        public override MaterialTemplate WithEdgeSpacing(NonnegativeDouble edgeSpacing)
        {
            return new RollTemplate(this.MaterialId,
                                    this.CopySpacing, edgeSpacing,
                                    this.MaxCutSpeed, 
                                    this.MaxPlotSpeed, this.Pattern, this.FriendlyName, this.Color, this.Cost, this.Unit, this.PowerSettings, this.IsHideMaterial);
        }

        /// <summary>
        /// Wraps nestLength in PositiveDouble and passes an empty FlawCollection, so the roll
        /// starts without flaws and its length equals the nest length.
        /// </summary>
        public override MaterialInstance GetDefaultInstance(double nestLength)
        {
            return new RollInstance(this,
                new PositiveDouble(nestLength),
                new FlawCollection());
        }

        public override MaterialTemplate Clone()
        {
            // Unlike the With methods, this clones the pattern, though the power settings object
            // is still shared.
            return new RollTemplate(this.MaterialId,
                this.CopySpacing, this.EdgeSpacing,
                this.MaxCutSpeed, this.MaxPlotSpeed,
                this.Pattern.Clone(),
                this.FriendlyName,
                this.Color,
                this.Cost, this.Unit, this.PowerSettings, this.IsHideMaterial);
        }

        /// <summary>
        /// Requires both objects to be RollTemplates, equal by the base rules in EqualsCore
        /// (tolerances included), and with equal patterns by the pattern's own Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as RollTemplate;
            return !ReferenceEquals(other, null) && this.EqualsCore(other) && this.Pattern.Equals(other.Pattern);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ this.Pattern.GetHashCode();
        }

        /// <summary>
        /// Declared so two RollTemplate variables compare by value, with the same null rules as the
        /// base operator.
        /// </summary>
        public static bool operator ==(RollTemplate obj1, RollTemplate obj2)
        {
            if (ReferenceEquals(obj1, obj2))
            {
                return true;
            }

            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
            {
                return false;
            }

            return obj1.Equals(obj2);
        }

        public static bool operator !=(RollTemplate obj1, RollTemplate obj2)
        {
            return !(obj1 == obj2);
        }
    }
}
