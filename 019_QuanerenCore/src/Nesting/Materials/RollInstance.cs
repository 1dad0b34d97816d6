/*
 * Represents a length of roll material: the width and pattern come from its RollTemplate, and only
 * the length is kept per instance. Every copying method creates a new RollInstance. The perimeter
 * is the rectangle from the origin to length by width.
 */
using System.Collections.Generic;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Core.Nesting.Materials
{
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    [System.Runtime.Serialization.DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    public class RollInstance : MaterialInstance
    {
        [System.Runtime.Serialization.DataMember(Name = "Length")]
        private PositiveDouble _length;

        /// <summary>
        /// Lets callers holding a plain MaterialTemplate build a roll. A template that is neither a
        /// RollTemplate nor null fails with InvalidCastException, and null then fails in the base
        /// constructor.
        /// </summary>
        public RollInstance(MaterialTemplate template, PositiveDouble sectionLength, IEnumerable<Flaw> flaws = null)
            : this((RollTemplate)template, sectionLength, flaws)
        {
        }

        public RollInstance(RollTemplate template, PositiveDouble sectionLength, IEnumerable<Flaw> flaws = null)
            : base(template, flaws)
        {
            _length = sectionLength;
        }

        /// <summary>
        /// The width is read through the template each time, so it follows the template's pattern.
        /// </summary>
        public PositiveDouble Width
        {
            get { return ((RollTemplate)Template).Pattern.Width; }
        }


        public MaterialPattern MaterialPattern
        {
            get { return ((RollTemplate)Template).Pattern; }
        }

        public PositiveDouble Length
        {
            get { return _length; }
        }

        public RollInstance WithLength(PositiveDouble length)
        {
            return new RollInstance((RollTemplate)this.Template, length, this.Flaws);
        }

        public override MaterialInstance WithTemplate(MaterialTemplate template)
        {
            return new RollInstance((RollTemplate)template, Length, Flaws);
        }

        public override MaterialInstance WithFlaws(FlawCollection flaws)
        {
            return new RollInstance((RollTemplate)this.Template, this._length, flaws);
        }

        public override MaterialInstance Clone()
        {
            // Shares the same template object rather than cloning it. The base constructor copies
            // the flaws into the new instance's collection.
            return new RollInstance(this.Template, this.Length, this.Flaws);
        }

        /// <summary>
        /// Returns the perimeter for this <see cref="MaterialInstance"/>.
        /// </summary>
        /// <returns>Returns an <see cref="IEnumerable{T}"/> of <see cref="Point2d"/>.</returns>
        public override IEnumerable<Point2d> GetPerimeter()
        {
            // Length runs along x and width along y.
            return new RectangularBounds(new[]
            {
                new Point2d(0, 0),
                new Point2d(Length, Width)
            });
        }
    }
}
