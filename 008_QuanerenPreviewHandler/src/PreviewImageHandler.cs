/*
 * Registers a shell preview handler for four file extensions. When asked for a preview, it builds
 * the image control and loads the selected file into it, or returns the control empty when no path
 * is set.
 */
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SharpShell.Attributes;
using SharpShell.SharpPreviewHandler;

namespace Quaneren.PreviewHandler
{
    [ComVisible(true)]
    [PreviewHandler]
    [DisplayName("Quaneren Preview Handler")]
    [COMServerAssociation(AssociationType.FileExtension, ".CadShot", ".project", ".templates", ".hideshot")]
    public class PreviewImageHandler : SharpPreviewHandler
    {
        protected override PreviewHandlerControl DoPreview()
        {
            var pictureBox = new PreviewImageHandlerControl();
            // Without a path the control is returned unloaded, so it shows neither an image nor
            // the no-preview message.
            if (!string.IsNullOrEmpty(SelectedFilePath))
            {
                pictureBox.DoPreview(SelectedFilePath);
            }

            return pictureBox;
        }

    }
}
