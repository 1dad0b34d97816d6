/*
 * A label element that adds a font size to the header and position held by LabelElement. It also
 * carries a serialization descriptor for that field in format version 1.
 */
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting.LabelPrinting
{
    public sealed class LabelText : LabelElement
    {
        private LabelTextSize _fontSize;

        /// <summary>
        /// This form leaves the header null, the position at 0,0 and the font size at the enum's
        /// zero value, rather than using FontSizeDefault.
        /// </summary>
        public LabelText()
            : base(null, 0, 0)
        {
        }

        public LabelText(string header,
            int left, int top, LabelTextSize fontSize)
            : base(header, left, top)
        {
            _fontSize = fontSize;
        }

        public LabelTextSize FontSize => _fontSize;

        public override LabelElement Clone()
        {
            // TextSource is copied separately because the constructor does not take it.
            return new LabelText(Header, Left, Top, _fontSize)
            {
                TextSource = TextSource
            };
        }

        public static readonly LabelTextSize FontSizeDefault
            = LabelTextSize.FontSize12;

        public static readonly AtomicElement<LabelTextSize> FontSizeElement = new
            AtomicElement<LabelTextSize>(
            "_fontSize",
            FontSizeDefault,
            new AtomicVersion<LabelTextSize>(
                1,
                LabelTextXml.Constants.V0001.FontSize,
                AtomicReader.ReadAsEnum<LabelTextSize>,
                AtomicBuilder.BuildAsIs
            )
        );
    }
}
