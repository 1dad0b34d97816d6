/*
 * Holds the state bound to the column configuration window. The constructor chosen decides the
 * mode: the parameterless one creates an empty working configuration for adding, and the other
 * wraps an existing configuration for editing. Both properties are get-only, so they stay fixed
 * for the dialog's lifetime.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Quaneren.Core;
using Workflow.Composition;

namespace Workflow.Preferences.ColumnConfiguration
{
    [Obfuscation(Exclude = true)]
    public class ColumnConfigurationDialogContext : ObservableObject
    {
        public ColumnConfigurationDialogContext()
        {
            Mode = EditMode.Add;
            ColumnConfiguration = new ConfigurableColumnConfiguration();
        }

        public ColumnConfigurationDialogContext(Data.Configuration.ColumnConfiguration configuration)
        {
            Mode = EditMode.Edit;
            ColumnConfiguration = new ConfigurableColumnConfiguration(configuration);
        }

        /// <summary>
        /// This is set only in the constructors, so the window can read it once to pick its add or
        /// edit presentation.
        /// </summary>
        public EditMode Mode { get; }

        public ConfigurableColumnConfiguration ColumnConfiguration { get; }

        public enum EditMode
        {
            Add,
            Edit
        }
    }
}
