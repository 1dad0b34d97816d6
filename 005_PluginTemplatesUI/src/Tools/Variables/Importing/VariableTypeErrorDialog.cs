/*
 * Shows an information box over the templates window listing the names of variables whose types
 * conflict, one per line under a header and a blank line. An empty list still shows the header.
 */
using System.Collections.Generic;
using System.Text;
using Plugin.Templates.UI.Composition;
using Plugin.Templates.UI.Presentation;
using Plugin.Templates.UI.Properties;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Plugin.Templates.UI.Tools.Variables.Importing;

namespace Plugin.Templates.UI.Tools.Variables.Importing;

public class VariableTypeErrorDialog : ObservableObject
{
    public static void Show(List<global::Templates.Engine.Variables.Variable> conflicts)
    {
        var sb = new StringBuilder();

        sb.AppendLine(Resources.VariableTypeConflictHeader);
        sb.AppendLine();

        foreach (var conflict in conflicts)
        {
            sb.AppendLine(conflict.Name);
        }

        UniformMessageBox.ShowInformation(ApplicationContainer.TemplatesWindow, sb.ToString());
    }
}
