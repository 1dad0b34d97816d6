/*
 * Wraps a notch style so a view can bind a 16 by 16 icon to it, with ImageName choosing a filled
 * image for each style.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.Entities.Notches;

namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    public class NotchStyleItem : IContextWithBindImage
    {
        public NotchStyleItem(Style style)
        {
            Style = style;
        }

        public Style Style { get; }

        public string ImageName
        {
            get
            {
                // Each of the four styles has its own fill image; for example, Style.T gives
                // "NotchTeeFill".
                switch (Style)
                {
                    case Style.V:
                        return "NotchVeeFill";
                    case Style.Slit:
                        return "NotchSlitFill";
                    case Style.T:
                        return "NotchTeeFill";
                    case Style.Castle:
                        return "NotchCastleFill";
                    default:
                        // Any other style value throws ArgumentOutOfRangeException when ImageName
                        // is read.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public int ImageWidth => 16;

        public int ImageHeight => 16;
    }
}
