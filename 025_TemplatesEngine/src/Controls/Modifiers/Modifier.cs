using System;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;

namespace Templates.Engine.Controls.Modifiers
{
    /// <summary>
    /// Used to change the entities of a pattern.
    /// </summary>
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public abstract class Modifier : Control
    {
        /// <summary>
        /// Applies this modifier to the given pattern.
        /// </summary>
        /// <param name="pattern">The pattern to modify.</param>
        /// <param name="helper">Provides the measured values for the pattern.</param>
        internal abstract void ModifyPattern(TemplatePattern pattern, MeasuredValueHelper helper);

        /// <summary>
        /// Constructor for the base modifier type.
        /// </summary>
        /// <param name="variableName">This control's variable name.</param>
        /// <param name="value">This control's value.</param>
        protected Modifier(string variableName = "", double value = 0)
            : base(variableName, value)
        { }

        /// <summary>
        /// Modifiers always use variables.
        /// </summary>
        public override bool UsesVariable
        {
            get
            {
                // Every modifier reports that it uses a variable, so callers that filter controls
                // on UsesVariable never skip one.
                return true;
            }
        }

        /// <summary>
        /// Modifiers always use measured lengths.
        /// </summary>
        public override bool CanUseMeasuredLengthVariable
        {
            get
            {
                // Modifiers may read their value from a measured length; the value is looked up
                // per pattern through the helper when the pattern is modified.
                return true;
            }
        }
    }
}
