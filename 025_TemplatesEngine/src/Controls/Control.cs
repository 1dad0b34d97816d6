using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Templates.Engine.Controls.Adjusters;
using Templates.Engine.Controls.Constraints;
using Templates.Engine.Controls.Enhancers;
using Templates.Engine.Controls.Expanders;
using Templates.Engine.Controls.Extenders;
using Templates.Engine.Controls.Modifiers;

namespace Templates.Engine.Controls
{
    /// <summary>
    /// Base of every template control: a variable name or a plain value that drives part of a
    /// template pattern. Controls are immutable; changes are made through With.
    /// </summary>
    [Serializable]
    [DataContract]
    [KnownType(nameof(GetDerivedTypes))]
    [Obfuscation(Exclude = true)]
    public abstract class Control : IControl
    {
        [DataMember(Name = "VariableName")]
        private readonly string _variableName;

        [DataMember(Name = "Value")]
        private readonly double _value;

        protected Control(string variableName, double value)
        {
            _variableName = variableName;
            _value = value;
        }

        /// <summary>
        /// The concrete controls the data contract serializer may meet behind a control reference;
        /// a new control not yielded here cannot be read back from a saved template.
        /// </summary>
        internal static IEnumerable<Type> GetDerivedTypes()
        {
            yield return typeof(AngleConstraint);
            yield return typeof(DirectionalConstraint);
            yield return typeof(Extender);
            yield return typeof(MeasuredLengthAdjuster);
            yield return typeof(PointAdjuster);
            yield return typeof(RadiusAdjuster);
            yield return typeof(TangentAdjuster);
            yield return typeof(ToolAdjuster);
            yield return typeof(ArcFilletEnhancer);
            yield return typeof(Expander);
            yield return typeof(ArrayModifier);
            yield return typeof(PolarArrayModifier);
            yield return typeof(Scaler);
            yield return typeof(ChildControl);
        }

        /// <summary>
        /// The name of the variable driving this control; empty when the plain value is used.
        /// </summary>
        public string VariableName => _variableName;

        /// <summary>
        /// The value used when no variable is named.
        /// </summary>
        public double Value => _value;

        public abstract ControlPositionerType ControlType { get; }

        public abstract bool UsesVariable { get; }

        public virtual bool CanUseMeasuredLengthVariable => false;

        public virtual bool UsesVariableName(string variableName)
        {
            return VariableName == variableName;
        }

        public abstract Control With(string variableName = null, double? value = null);

        public abstract RectangularBounds GetBounds(TemplatePattern pattern);

        /// <summary>
        /// Keeps a control that lies along one axis selectable by giving its bounds some area.
        /// </summary>
        protected static RectangularBounds CheckBounds(RectangularBounds bounds)
        {
            return bounds.InflateZeroDimension();
        }
    }
}
