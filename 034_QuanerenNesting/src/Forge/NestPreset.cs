/*
 * A nest size preset with a name, a width and a height, which reports whether either dimension
 * goes past the material bounds its parent supplies. Setting either dimension raises a change
 * notice for IsLargerThanMaterialBounds, because that value is worked out on each read from the
 * stored sizes and the parent's current bounds.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using System;

namespace Quaneren.Nesting.Forge
{
    public class NestPreset : ObservableObject
    {
        private double _width;
        private double _height;

        public NestPreset(IPresetParent parent, string name, double width, double height, bool isTemporary = false) {
            Parent      = parent;
            Name        = name;
            Width       = width;
            Height      = height;
            IsTemporary = isTemporary;
        }

        /// <summary>
        /// Stays Guid.Empty until code inside this assembly assigns it.
        /// </summary>
        internal Guid GeneratedNestId { get; set; } = Guid.Empty;
        public IPresetParent Parent { get; }
        public string Name { get; set; }
        public double Width {
            get => _width;
            set {
                _width = value;
                RaisePropertyChanged(() => IsLargerThanMaterialBounds);
            }
        }
        public double Height {
            get => _height;
            set {
                _height = value;
                RaisePropertyChanged(() => IsLargerThanMaterialBounds);
            }
        }
        /// <summary>
        /// True when the width is greater than the bounds width or the height is greater than the
        /// bounds height; for example, a 100 by 50 preset against 120 by 40 bounds is true because
        /// 50 &gt; 40.
        /// </summary>
        public bool IsLargerThanMaterialBounds {
            get => _width > Parent.NestMaterialBounds.Width || _height > Parent.NestMaterialBounds.Height;
        }

        public bool IsTemporary { get; }
    }
}
