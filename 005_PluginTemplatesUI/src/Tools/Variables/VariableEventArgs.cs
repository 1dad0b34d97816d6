/*
 * Carries one non-null Variable; the constructor throws ArgumentNullException on null.
 */
using System;
using Templates.Engine.Variables;

namespace Plugin.Templates.UI.Tools.Variables
{
    public class VariableEventArgs
    {
        public VariableEventArgs(Variable variable)
        {
            Variable = variable ?? throw new ArgumentNullException(nameof(variable));
        }

        public Variable Variable { get; }
    }
}
