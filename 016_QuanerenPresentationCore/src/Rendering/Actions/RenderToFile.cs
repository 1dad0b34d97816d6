/*
 * Renders to a file path, which serves as Destination; the defaults are center zoom and enabled
 * alternate elements.
 */
using System.Windows;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class RenderToFile : RenderTo
    {
        #region Constructors
        public RenderToFile(string path, ImageRendererFormat format, int width, int height, int dpi, 
            ZoomOrientation zoomOrientation = ZoomOrientation.Center, AlternateElementMode alternateElementMode = AlternateElementMode.Enabled) : 
            base(format, width, height, dpi, zoomOrientation, alternateElementMode)
        {
            // The path is stored without checks.
            Path = path;
        }
        #endregion

        #region Properties
        public string Path { get; }
        public override object Destination => Path;
        /// <summary>
        /// Puts the path line ahead of the base settings.
        /// </summary>
        public override string DebugInformation => $"Path: {Path}\n" + base.DebugInformation;
        #endregion
    }
}
