/*
 * Base for actions that render to an image destination, holding the shared output settings:
 * format, width and height, dpi, zoom orientation and alternate element mode. Subclasses supply
 * Destination and put their own line ahead of this base debug text.
 */
using System.Windows;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public abstract class RenderTo : PrecedingAction
    {
        #region Constructors
        /// <summary>
        /// Values are stored as given; zero or negative sizes and dpi are not rejected here.
        /// </summary>
        protected RenderTo(ImageRendererFormat format, int width, int height, int dpi, ZoomOrientation zoomOrientation, 
            AlternateElementMode alternateElementMode = AlternateElementMode.Enabled)
        {
            Format = format;
            Width = width;
            Height = height;
            Dpi = dpi;
            ZoomOrientation = zoomOrientation;
            AlternateElementMode = alternateElementMode;
        }
        #endregion

        #region Properties
        public ImageRendererFormat Format { get; }
        public int Width { get; }
        public int Height { get; }
        public int Dpi { get; }
        public ZoomOrientation ZoomOrientation { get; }
        public AlternateElementMode AlternateElementMode { get; }

        public override string DebugInformation
        {
            get
            {
                // Starts with the runtime type name of Destination, e.g. String for a file path or
                // the stream's class for a stream.
                return $"Destination: {Destination.GetType().Name}\n" +
                    $"{nameof(Format)}: {Format}\n" +
                    $"{nameof(Width)}: {Width}\n" +
                    $"{nameof(Height)}: {Height}\n" +
                    $"{nameof(Dpi)}: {Dpi}\n" +
                    $"{nameof(ZoomOrientation)}: {ZoomOrientation}\n" +
                    $"{nameof(AlternateElementMode)}: {AlternateElementMode}";
            }
        }

        public abstract object Destination { get; }
        #endregion
    }
}
