/*
 * Turns a variable error result into display data: the variable's name, a readable reason chosen
 * by the removal reason, and which of two resource captions it is grouped under. Name and reason
 * are fixed when the object is built.
 */
using System;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.TemplateEditing.VariableEditing;
using Templates.Engine;
using Templates.Engine.Variables;

namespace Plugin.Templates.UI.Errors {
    public class RemovedVariable {
        private readonly bool _isBasic;

        public RemovedVariable(VariableErrorResult result) {
            Name = result.Variable.Name;
            // Name must be assigned first, because GetReason passes it to the name-error message
            // in the InvalidName case.
            Reason = GetReason(result);

            _isBasic = result.Variable.IsBasic();
        }

        public string Name { get; }

        public string Reason { get; }

        public string GroupName => _isBasic ? Resources.Variables : Resources.Parameters;

        private string GetReason(VariableErrorResult result) {
            switch (result.Reason) {
                case VariableRemovedReason.InvalidName:
                    // The out flag from the name validation is discarded; only the message text is
                    // used.
                    return VariableEditor.GetVariableNameError(Name, result.NameValidity, out bool _);
                case VariableRemovedReason.TypeConflict:
                    return Resources.TypeConflict;
                case VariableRemovedReason.NoPatternElementToMeasure:
                    return Resources.NoPatternElementToMeasure;
                case VariableRemovedReason.AffectedByRemovedVariable:
                    return Resources.AffectedByRemovedVariable;
                case VariableRemovedReason.NoTextElement:
                    return Resources.NoTextElement;
                case VariableRemovedReason.NoTool:
                    return Resources.NoToolFound;
            }

            // A reason value the switch does not handle throws ArgumentOutOfRangeException, so the
            // constructor fails for it.
            throw new ArgumentOutOfRangeException(nameof(result.Reason), result.Reason, null);
        }
    }
}
