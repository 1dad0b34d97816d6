/*
 * Renders to a caller-supplied stream, which becomes Destination; zoom defaults to center and
 * alternate elements to enabled.
 */
using System;
using System.IO;
using System.Windows;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class RenderToStream : RenderTo
    {
        #region Constructors
        public RenderToStream(Stream stream, ImageRendererFormat format, int width, int height, int dpi, 
            ZoomOrientation zoomOrientation = ZoomOrientation.Center, 
            AlternateElementMode alternateElementMode = AlternateElementMode.Enabled) : 
            base(format, width, height, dpi, zoomOrientation, alternateElementMode)
        { 
            // Unlike RenderToFile, the destination is required, and a null stream throws.
            Stream = stream ?? throw new ArgumentNullException(nameof(stream));
        }
        #endregion

        #region Properties
        public Stream Stream { get; }
        public override object Destination => Stream;
        /// <summary>
        /// Adds the stream's type name before the base text, so the type appears twice: here and in
        /// the base Destination line.
        /// </summary>
        public override string DebugInformation => $"Stream: {Stream.GetType().Name}\n" + base.DebugInformation;
        #endregion
    }
}
