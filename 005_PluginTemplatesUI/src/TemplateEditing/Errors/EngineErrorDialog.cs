/*
 * Shows a templates-engine exception in a modal EngineErrorWindow, with a wrapper around the
 * exception as the data context so the window's bindings can read the Exception property.
 */
using Templates.Engine.Exceptions;
using Plugin.Templates.UI.Composition;

namespace Plugin.Templates.UI.TemplateEditing.Errors
{
    class EngineErrorDialog
    {
        public EngineErrorDialog(TemplatesEngineException exception)
        {
            Exception = exception;
        }

        public TemplatesEngineException Exception { get; }

        public static void Show(TemplatesEngineException exception)
        {
            var window = new EngineErrorWindow
            {
                DataContext = new EngineErrorDialog(exception),
                Owner = ApplicationContainer.TemplatesWindow
            };

            // Blocks until the user closes the window, and the window stays owned by the templates
            // window.
            window.ShowDialog();
        }
    }
}
