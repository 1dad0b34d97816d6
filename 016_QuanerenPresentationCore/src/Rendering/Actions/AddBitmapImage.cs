/*
 * Packs a named bitmap into an action object, checking both values when it is built and exposing
 * them read-only.
 */
using System;
using System.Windows.Media.Imaging;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class AddBitmapImage : PrecedingAction
    {
        #region Constructors
        public AddBitmapImage(string name ,BitmapImage image)
        {
            // Empty or whitespace-only names are rejected too, though they surface as
            // ArgumentNullException.
            if(string.IsNullOrWhiteSpace(name)) { throw new ArgumentNullException(nameof(name)); }
            Name = name;
            Image = image ?? throw new ArgumentNullException(nameof(image));
        }
        #endregion

        #region Properties
        public string Name { get; }
        public BitmapImage Image { get; }
        /// <summary>
        /// Reports the name and pixel size, e.g. "Image: 640 x 480".
        /// </summary>
        public override string DebugInformation => $"Name: {Name}\n{nameof(Image)}: {Image.PixelWidth} x {Image.PixelHeight}";
        #endregion
    }
}
