/*
 * Wraps a notch Style for display with a 16 by 16 image whose name is chosen from the style.
 */
using System;

using Quaneren.Core;
using Quaneren.Core.Entities.Notches;

namespace Quaneren.Presentation.Project.Features
{
    public class NotchStyleItem : IContextWithBindImage
    {
        public NotchStyleItem(Style style)
        {
            Style = style;
        }

        #region Properties
        public Style Style { get; }

        public string ImageName
        {
            get
            {
                // Each supported style maps to its fill image. Any other Style value throws
                // ArgumentOutOfRangeException when the image name is read, not when the item is
                // built, so an unknown style only fails once it is displayed.
                switch (Style)
                {
                    case Style.V:
                        return @"NotchVeeFill";
                    case Style.T:
                        return @"NotchTeeFill";
                    case Style.Slit:
                        return @"NotchSlitFill";
                    case Style.Castle:
                        return @"NotchCastleFill";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public int ImageWidth => 16;

        public int ImageHeight => 16;
        #endregion
    }
}
