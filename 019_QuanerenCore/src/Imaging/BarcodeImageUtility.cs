/*
 * Turns text into QR code bitmaps sized by a fixed module size, by a physical height at 600 dots
 * per inch, or by a pixel height for labels; every call shares one static generator.
 */
using System;
using System.Drawing;
using QRCoder;

namespace Quaneren.Core.Imaging
{
    public static class BarcodeImageUtility
    {
        private const double DotsPerInch = 600;

        private static readonly QRCodeGenerator Generator = new QRCodeGenerator();

        public static Bitmap GenerateQrCodeBitmap(string text, bool addMargin)
        {
            QRCode code = new QRCode(Generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q));
            return code.GetGraphic(10, Color.Black, Color.White, null, 0, 0, addMargin);
        }

        internal static Bitmap GenerateQrCodeBitmapForPrinting(string text, double height)
        {
            QRCodeData qrCodeData = Generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q);
            QRCode code = new QRCode(qrCodeData);
            // Pixels per module is the height in dots divided by the matrix size less eight,
            // truncated: height 1.0 with a 33-module matrix gives 600 / 25 = 24.
            int qrCodeWidth = qrCodeData.ModuleMatrix.Count - 8;
            int pixelsPerModule = (int)(height * DotsPerInch / qrCodeWidth);
            var result = code.GetGraphic(pixelsPerModule, Color.Black, Color.White, null, 0, 0, false);
            // Tags the bitmap at 600 dots per inch, so that its printed size follows from its
            // pixel count.
            result.SetResolution((float)DotsPerInch, (float)DotsPerInch);
            return result;
        }

        public static Bitmap GenerateQrCodeBitmapForLabelPrinting(string text, double pixelHeight)
        {
            QRCodeData qrCodeData = Generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.M);
            QRCode code = new QRCode(qrCodeData);
            double qrCodeModuleWidth = qrCodeData.ModuleMatrix.Count - 8;
            int pixelsPerModule = (int)(pixelHeight / qrCodeModuleWidth);
            return code.GetGraphic(pixelsPerModule, Color.Black, Color.White, null, 0, 0, false);
        }

        /// <summary>
        /// Uses the same M error-correction level as label generation, so the reported version
        /// matches the one label printing produces for the same text.
        /// </summary>
        public static int GetLabelPrinterQrCodeVersion(string text)
        {
            QRCodeData qrCodeData = Generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.M);
            return qrCodeData.Version;
        }
    }
}
