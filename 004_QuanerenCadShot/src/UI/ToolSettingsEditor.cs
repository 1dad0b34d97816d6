/*
 * Builds a dialog for editing tool settings by reflecting over the assembly that holds editorType:
 * every non-abstract type assignable to toolType that has a constructor taking an IToolHost is
 * created once, titled by its string Name property (or its type name), and listed in name order.
 * Picking a title puts that tool's Settings object into the property grid. When toolName matches a
 * title, that tool is selected on opening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Quaneren.UI;

namespace Quaneren.CadShot.UI
{
    /// <summary>
    /// The settings of the editing tools: the tools are the non-abstract kinds of the tool type
    /// found beside the editor type, listed by name, and the chosen one's settings are edited in a
    /// property grid. Opened for one tool, ToolNameFound tells whether a tool has that name.
    /// </summary>
    public class ToolSettingsEditor : Form
    {
        private readonly Dictionary<string, Tool> _tools = new Dictionary<string, Tool>();
        private readonly ListBox _list = new ListBox { Dock = DockStyle.Left, Width = 140 };
        private readonly PropertyGrid _grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };

        public ToolSettingsEditor(string toolName, string productName, Type editorType, Type toolType)
        {
            Text = productName + " Tool Settings";
            ClientSize = new System.Drawing.Size(460, 340);

            foreach (Type type in editorType.Assembly.GetTypes().Where(t => toolType.IsAssignableFrom(t) && !t.IsAbstract))
            {
                // Types without a constructor taking exactly one IToolHost are skipped, and each
                // tool is made with a null host, so its constructor must accept that.
                ConstructorInfo ctor = type.GetConstructor(new[] { typeof(IToolHost) });
                if (ctor == null)
                    continue;
                Tool tool = (Tool)ctor.Invoke(new object[] { null });
                PropertyInfo name = type.GetProperty("Name", typeof(string));
                string toolTitle = name == null ? type.Name : (string)name.GetValue(tool, null);
                // Titles can repeat across types; the first type met keeps the title and later
                // ones are dropped.
                if (!_tools.ContainsKey(toolTitle))
                    _tools.Add(toolTitle, tool);
            }

            foreach (string name in _tools.Keys.OrderBy(n => n))
                _list.Items.Add(name);
            // ShowSettings clears the grid when the selection is empty or its name is not a known
            // title.
            _list.SelectedIndexChanged += (s, e) => ShowSettings(_list.SelectedItem as string);

            // Setting SelectedItem after the handler is attached raises SelectedIndexChanged, so a
            // found tool's settings show at once.
            ToolNameFound = toolName != null && _tools.ContainsKey(toolName);
            if (ToolNameFound)
                _list.SelectedItem = toolName;

            Button close = new Button { Text = "Close", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(close);
            Controls.Add(_grid);
            Controls.Add(_list);
            Controls.Add(buttons);
            // One button serves both Enter and Esc, and the dialog returns OK either way.
            AcceptButton = close;
            CancelButton = close;
        }

        public bool ToolNameFound { get; private set; }

        private void ShowSettings(string name)
        {
            Tool tool;
            _grid.SelectedObject = name != null && _tools.TryGetValue(name, out tool) ? tool.Settings : null;
        }
    }
}
