// Stand-in for SharpShell (no registry serves it): the preview handler base classes, and a plain host
// side that does what Explorer's preview pane does: it creates the handler registered for a file's
// extension, gives it the file and takes the control it returns.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SharpShell.Attributes;

namespace SharpShell.SharpPreviewHandler
{
    /// <summary>Marks a class as a preview handler.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PreviewHandlerAttribute : Attribute
    {
    }

    /// <summary>The control a preview handler shows in the preview pane.</summary>
    public class PreviewHandlerControl : UserControl
    {
    }

    /// <summary>A preview handler: shows a preview of the selected file.</summary>
    public abstract class SharpPreviewHandler
    {
        /// <summary>The path of the file to preview.</summary>
        protected string SelectedFilePath { get; private set; }

        /// <summary>Builds the control that shows the preview of SelectedFilePath.</summary>
        protected abstract PreviewHandlerControl DoPreview();

        internal PreviewHandlerControl Preview(string filePath)
        {
            SelectedFilePath = filePath;
            return DoPreview();
        }
    }

    /// <summary>The host side: what the preview pane does with a handler for a file.</summary>
    public static class PreviewHandlerHost
    {
        /// <summary>
        /// Creates a handler of the given type for the file and returns its preview control. The
        /// type must be a [PreviewHandler] whose [COMServerAssociation] names the file's extension.
        /// </summary>
        public static PreviewHandlerControl Preview(Type handlerType, string filePath)
        {
            if (handlerType == null || !typeof(SharpPreviewHandler).IsAssignableFrom(handlerType) ||
                !handlerType.IsDefined(typeof(PreviewHandlerAttribute), false))
            {
                throw new ArgumentException("Not a preview handler.", nameof(handlerType));
            }

            string extension = Path.GetExtension(filePath ?? string.Empty);
            bool associated = handlerType.GetCustomAttributes(typeof(COMServerAssociationAttribute), false)
                                         .Cast<COMServerAssociationAttribute>()
                                         .Any(a => a.AssociationType == AssociationType.FileExtension &&
                                                   a.Associations.Any(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase)));
            if (!associated)
            {
                throw new ArgumentException($"The handler is not associated with '{extension}' files.", nameof(filePath));
            }

            SharpPreviewHandler handler = (SharpPreviewHandler)Activator.CreateInstance(handlerType);
            return handler.Preview(filePath);
        }
    }
}
