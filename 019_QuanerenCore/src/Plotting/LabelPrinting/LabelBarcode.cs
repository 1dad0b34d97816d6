/*
 * Models a barcode element on a label. It inherits a header, position and text source from
 * LabelElement and adds a width, whose field name, default and version-1 XML reader and builder
 * are registered in WidthElement. GetModuleCount turns a symbol version into its side length in
 * modules.
 */
using System;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting.LabelPrinting
{
    public sealed class LabelBarcode : LabelElement
    {
        public static readonly int WidthDefault = 0;

        public static readonly AtomicElement<int> WidthElement = new AtomicElement<int>("_width", WidthDefault,
            new AtomicVersion<int>(1,
                LabelBarcodeXml.Constants.V0001.Width,
                AtomicReader.ReadAsInteger,
                AtomicBuilder.BuildAsIs));

        private int _width;

        /// <summary>
        /// Leaves the header null, the position at the origin and the width at 0.
        /// </summary>
        public LabelBarcode()
            : base(null, 0, 0)
        {
        }

        public LabelBarcode(string header, int left, int top, int width)
            : base(header, left, top)
        {
            _width = width;
        }

        public int Width => _width;

        public int GetModuleCount(int version)
        {
            // Only versions 1 through 40 are accepted; anything else throws before any size is
            // computed.
            if (version <= 0 || version > 40)
            {
                throw new ArgumentOutOfRangeException(nameof(version), string.Format("Version {0} is not in the range 1-40", version));
            }

            // Each version adds 4 modules per side, so version 40 gives 17 + 160 = 177.
            return (17 + (version * 4)); // Version 1 is a 21x21 size image
        }

        public override LabelElement Clone()
        {
            // TextSource is not a constructor argument, so the copy sets it afterwards; without
            // that the clone would fall back to ValueSource.None.
            return new LabelBarcode(Header, Left, Top, _width)
            {
                TextSource = TextSource
            };
        }
    }
}
