using System.Drawing.Printing;
using System.Printing;

namespace Quaneren.PatternSmith.Printing
{
    /// <summary>
    /// One paper size offered in the print window: a printer's paper size with the print ticket
    /// media size name that matches its kind. Width and height are in device-independent units
    /// (1/96 inch), as the print ticket takes them; the paper size gives hundredths of an inch.
    /// </summary>
    public class PaperSizeItem
    {
        public PaperSizeItem(PaperSize paperSize)
        {
            PaperSize = paperSize;
        }

        public PaperSize PaperSize { get; }

        public string Name => PaperSize.PaperName;

        public PaperKind PaperKind => PaperSize.Kind;

        private const double HundredthsOfAnInchToDeviceIndependent = 96.0 / 100.0;

        public double Width => PaperSize.Width * HundredthsOfAnInchToDeviceIndependent;

        public double Height => PaperSize.Height * HundredthsOfAnInchToDeviceIndependent;

        public PageMediaSizeName PageMediaSizeName => ToPageMediaSizeName(PaperKind);

        private static PageMediaSizeName ToPageMediaSizeName(PaperKind kind)
        {
            switch (kind)
            {
                case PaperKind.Letter:
                case PaperKind.LetterSmall:
                    return PageMediaSizeName.NorthAmericaLetter;
                case PaperKind.Legal:
                    return PageMediaSizeName.NorthAmericaLegal;
                case PaperKind.Executive:
                    return PageMediaSizeName.NorthAmericaExecutive;
                case PaperKind.Tabloid:
                case PaperKind.Ledger:
                    return PageMediaSizeName.NorthAmericaTabloid;
                case PaperKind.A3:
                    return PageMediaSizeName.ISOA3;
                case PaperKind.A4:
                case PaperKind.A4Small:
                    return PageMediaSizeName.ISOA4;
                case PaperKind.A5:
                    return PageMediaSizeName.ISOA5;
                case PaperKind.B4:
                    return PageMediaSizeName.JISB4;
                case PaperKind.B5:
                    return PageMediaSizeName.JISB5;
                default:
                    return PageMediaSizeName.Unknown;
            }
        }

        public override string ToString() => Name;
    }
}
