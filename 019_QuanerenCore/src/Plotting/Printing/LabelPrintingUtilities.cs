/*
 * Holds the fixed settings for a label printer and the preset label layouts that go with them. It
 * has the default network port, the print resolution, the font name, four label sizes, and one
 * template per size, listed in the same order as AvailableSizes. DotsPerMillimeter and DefaultDpi
 * describe the same resolution, since 8 dots per millimeter times 25.4 millimeters per inch gives
 * 203.2 dots per inch. The templates are static readonly arrays built once, with their labels
 * taken from the Resources strings. Code that changes an element in place changes it for every
 * later user of that template.
 */
using Quaneren.Core.Plotting.LabelPrinting;
using Quaneren.Core.Properties;

namespace Quaneren.Core.Plotting.Printing
{
    /// <summary>
    /// Defines the utilities used for a label printer.
    /// </summary>
    public static class LabelPrintingUtilities
    {
        /// <summary>
        /// Gets the default printer port used for a label printer.
        /// </summary>
        public const int DefaultPrinterPort = 9100;

        /// <summary>
        /// Gets the number of dots in a millimeter.
        /// </summary>
        public const int DotsPerMillimeter = 8;

        /// <summary>
        /// Gets the number of dots per inch.
        /// </summary>
        public const double DefaultDpi = 203.2;

        /// <summary>
        /// Gets the name of the font used on the label.
        /// </summary>
        public const string FontName = "Arial";

        /// <summary>
        /// An array of available template sizes.
        /// </summary>
        public static readonly LabelTemplateSize[] AvailableSizes =
        {
            new LabelTemplateSize(4, 2),
            new LabelTemplateSize(3, 2),
            new LabelTemplateSize(3, 1),
            new LabelTemplateSize(2, 1)
        };

        /// <summary>
        /// An array of available label templates.
        /// </summary>
        public static readonly LabelTemplate[] AvailableTemplates =
        {
             new LabelTemplate
             {
                 // This 4 by 2 layout is the only template with a barcode, placed under the
                 // heading at x 25. Its five text lines sit in a second column at x 300, spaced 80
                 // apart (25, 105, 185, 265, 345). The 3 by 2 layout puts the heading and four
                 // lines in one column at x 25, using the same 80 spacing from 105. The two
                 // one-high sizes each have three FontSize18 lines at y 4, 68 and 134. Adding a
                 // size to AvailableSizes without a matching template here leaves that size with
                 // no preset layout.
                 Size = new LabelTemplateSize(4, 2),

                 Elements =
                 {
                    new LabelText(
                        Resources.LabelHeaderHeading,
                        25,
                        30,
                        LabelTextSize.FontSize14),
                     new LabelBarcode(
                        Resources.LabelHeaderBarcode,
                        25,
                        100,
                        225),
                    new LabelText(
                        Resources.LabelHeaderLine1,
                        300,
                        25,
                        LabelTextSize.FontSize12),
                    new LabelText(
                        Resources.LabelHeaderLine2,
                        300,
                        105,
                        LabelTextSize.FontSize12),
                    new LabelText(
                        Resources.LabelHeaderLine3,
                        300,
                        185,
                        LabelTextSize.FontSize12),
                    new LabelText(
                        Resources.LabelHeaderLine4,
                        300,
                        265,
                        LabelTextSize.FontSize12),
                    new LabelText(
                        Resources.LabelHeaderLine5,
                        300,
                        345,
                        LabelTextSize.FontSize12)
                }
             },
             new LabelTemplate
             {
                 Size = new LabelTemplateSize(3, 2),

                 Elements =
                 {
                    new LabelText(
                        Resources.LabelHeaderHeading,
                        25,
                        30,
                        LabelTextSize.FontSize14),
                    new LabelText(
                        Resources.LabelHeaderLine1,
                        25,
                        105,
                        LabelTextSize.FontSize12),
                    new LabelText(
                        Resources.LabelHeaderLine2,
                        25,
                        185,
                        LabelTextSize.FontSize12),
                    new LabelText(
                        Resources.LabelHeaderLine3,
                        25,
                        265,
                        LabelTextSize.FontSize12),
                    new LabelText(
                        Resources.LabelHeaderLine4,
                        25,
                        345,
                        LabelTextSize.FontSize12)
                }
             },
             new LabelTemplate
             {
                 Size = new LabelTemplateSize(3, 1),

                 Elements =
                 {
                    new LabelText(
                        Resources.LabelHeaderLine1,
                        25,
                        4,
                        LabelTextSize.FontSize18),
                    new LabelText(
                        Resources.LabelHeaderLine2,
                        25,
                        68,
                        LabelTextSize.FontSize18),
                    new LabelText(
                        Resources.LabelHeaderLine3,
                        25,
                        134,
                        LabelTextSize.FontSize18)
                }
             },
             new LabelTemplate
             {
                 Size = new LabelTemplateSize(2, 1),
                 Elements =
                 {
                    new LabelText(
                        Resources.LabelHeaderLine1,
                        25,
                        4,
                        LabelTextSize.FontSize18),
                    new LabelText(
                        Resources.LabelHeaderLine2,
                        25,
                        68,
                        LabelTextSize.FontSize18),
                    new LabelText(
                        Resources.LabelHeaderLine3,
                        25,
                        134,
                        LabelTextSize.FontSize18)
                }
             }
        };
    }
}
