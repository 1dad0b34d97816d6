/*
 * Gathers constants for talking to the printer and for print head geometry, with two helpers. One
 * builds the queue-image-data command text for a key and index, and the other decides from a
 * tool's process type and the kind of entity whether the entity is glyphed and whether the printer
 * does it.
 */
using System;
using System.Globalization;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Logging;

namespace Quaneren.Core.Plotting.Printing
{
    public static class PrintingUtilities
    {
        /// <summary>
        /// This is the default port the server is instructed to use when
        /// the config file doesn't specify.
        /// </summary>
        public const int DefaultPrinterPort = 10200;

        public const string QueueImageData = "queue_image_data";

        /// <summary>
        /// Special image numbers are negative; glyph images take the 12 numbers from -5 down to
        /// -16.
        /// </summary>
        public const int SelectNozzleRowAImageNumber = -2;
        public const int SelectNozzleRowBImageNumber = -3;
        public const int PurgeImageNumber = -4;
        public const int BaseGlyphImageNumber = -5;
        public const int FinalGlyphImageNumber = -16;

        public const int DefaultDpi = 600;

        /// <summary>
        /// These sizes are in inches; PrintedTextUtilities uses the same 0.18, 0.5 and 0.11 as
        /// literals when placing printed text.
        /// </summary>
        public const double PrintHeadWidth = 0.180;
        public const double PrintHeadHeight = 0.5;
        public const double PrintHeadNozzleOffset = 0.11;
        public const double PrintHeadNozzleRowSpacing = 0.1575;

        public const double PrinterPurgeDistance = 0.4;
        public const double MaximumPrinterGlyphPurgeDistance = 6;

        public static readonly Point2d PrintHeadGlyphOffset = new Point2d(0, -0.360);

        public const string FontName = "Arial";

        /// <summary>
        /// Under PrinterVersion ordering, 4.31 and 4.31a sort below this version, and 4.31l or 4.32
        /// sort above it.
        /// </summary>
        public static readonly PrinterVersion NozzleRowOffsetFixVersion = new PrinterVersion(4, 31, 'k');
        public static readonly double MaxPrinterSpeed = 40.0;

        public static string GetQueueImageDataString(this Guid key, int index)
        {
            // For example, index 2 gives the Guid text, a space, 2, a space and queue_image_data;
            // invariant culture keeps the number free of locale formatting.
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", key, index, QueueImageData);
        }

        public static bool IsGlyphing(Entity entity, Tool elementPlottingTool, out bool glyphingWithPrinter)
        {
            // Inkjet tools always glyph, but never with the printer.
            if (elementPlottingTool.ProcessType == ProcessType.Inkjet)
            {
                glyphingWithPrinter = false;
                return true;
            }

            if (elementPlottingTool.ProcessType == ProcessType.Print)
            {
                // Print tools glyph with the printer for every entity except discrete text, which
                // gets neither.
                if (entity is IDiscreteTextEntity)
                {
                    glyphingWithPrinter = false;
                    return false;
                }
                else
                {
                    glyphingWithPrinter = true;
                    return true;
                }
            }

            // Any other process type neither glyphs nor uses the printer.
            glyphingWithPrinter = false;
            return false;
        }
    }
}
