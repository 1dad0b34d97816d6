using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;

namespace Templates.Engine.Controls.Adjusters
{
    /// <summary>
    /// An adjuster that allows an element to be designated as 
    /// the alternate tool type.
    /// </summary>
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public class ToolAdjuster : Adjuster
    {
        /// <summary>
        /// A tool adjuster always has Primary placement and a value of 0; the tool comes only from
        /// the variable.
        /// </summary>
        public ToolAdjuster(Guid elementId, string variableName) 
            : base(elementId, AdjusterPlacement.Primary, variableName, 0)
        {
        }

        /// <inheritdoc />
        public override Control With(string variableName = null, double? value = null)
        {
            // Value is ignored since a tool adjuster's value is always 0.
            return new ToolAdjuster(ElementId, variableName ?? VariableName);
        }

        /// <inheritdoc />
        public override Adjuster With(Guid? elementId = null, AdjusterPlacement? placement = null, string variableName = null, double? value = null)
        {
            // Placement and value arguments are ignored; placement stays Primary.
            return new ToolAdjuster(elementId ?? ElementId, variableName ?? VariableName);
        }

        /// <inheritdoc />
        public override RectangularBounds GetBounds(TemplatePattern pattern)
        {
            // Find either the singular element or the distributed group
            var element = pattern.Entities.FirstOrDefault(e => e.PersistentId == ElementId);

            // An entity match takes precedence; only when none exists is the identifier looked up
            // as a group.
            if (element != null)
                return CheckBounds(element.GetBounds());

            var entityGroup = pattern.Groups.GetGroup(ElementId);
            
            if (entityGroup != null)
            {
                // Determine the bounds of every element in the group
                return CheckBounds(new RectangularBounds(pattern.Entities
                    .Where(e => entityGroup.Entities.Contains(e.PersistentId))
                    .Select(e => e.GetBounds())));
            }

            // An identifier that matches neither an entity nor a group cannot be bounded.
            throw new ArgumentException("Tool Adjuster's targeted entity or group must exist in the pattern.");
        }

        /// <summary>
        /// Returns the tool appropriate for this adjuster in the current variable configuration.
        /// </summary>
        /// <param name="variables">The variable collection on which to evaluate the current variable value.</param>
        /// <param name="toolMap">The tool layer map from which to determine the target alternate tool type.</param>
        public Tool GetTool(VariableCollection variables, ToolMap toolMap)
        {
            // The lookup result is not checked, so the variable must exist and carry a tool set.
            variables.TryGetVariableByName(VariableName, out var variable);

            var controlValue = EngineUtilities.GetControlValue(variables, this);
            // Any nonzero value selects the true tool; zero selects the false tool. First throws
            // if the tool map has no matching tool.
            if (Math.Abs(controlValue) > double.Epsilon)
                return toolMap.Values.First(t => t.Id == variable.ToolSet.TrueTool);

            // Default, "false"
            return toolMap.Values.First(t => t.Id == variable.ToolSet.FalseTool);
        }

        #region Internal Methods
        /// <summary>
        /// The tool change is applied when entities are rebuilt, so calling this is always an
        /// error.
        /// </summary>
        internal override ContinuousEntity ApplyAdjustment(ContinuousEntity entity, AdjusterHelper helper, EntityCollection entities)
        {
            throw new InvalidOperationException(
                "Tool Adjusters should not apply adjustments to change entity tool types.  This should be done when rebuilding entities.");
        }
        #endregion

        public override ControlPositionerType ControlType => ControlPositionerType.Tool;

        /// <inheritdoc />
        public override bool UsesVariable => true;

        /// <inheritdoc />
        public override bool CanUseMeasuredLengthVariable => false;
    }
}
