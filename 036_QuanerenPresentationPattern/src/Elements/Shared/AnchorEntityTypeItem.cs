/*
 * Wraps an anchor entity type so a view can bind an icon to it: ImageName maps the type to an
 * image name, and the size is always 16 by 16.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.Entities.Anchors;

namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    public class AnchorEntityTypeItem : IContextWithBindImage
    {
        public AnchorEntityTypeItem(AnchorEntityType entityType)
        {
            EntityType = entityType;
        }

        public AnchorEntityType EntityType { get; }

        public string ImageName
        {
            get
            {
                // Point maps to the plural name "Points", while Circle and Line use their own
                // names.
                switch (EntityType)
                {
                    case AnchorEntityType.Point:
                        return "Points";
                    case AnchorEntityType.Circle:
                        return "Circle";
                    case AnchorEntityType.Line:
                        return "Line";
                    default:
                        // Any other value throws when ImageName is read, so a new anchor type
                        // needs its own case here.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public int ImageWidth => 16;

        public int ImageHeight => 16;
    }
}
