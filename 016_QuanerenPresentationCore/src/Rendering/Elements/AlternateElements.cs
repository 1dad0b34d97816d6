/*
 * Holds a fixed list of alternate elements and picks the first one that passes its scale-factor
 * test and is currently rendering. The cloning constructor rebuilds every item under a new
 * transform, and Dispose disposes every item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
	public class AlternateElements : ReadOnlyCollection<AlternateElement>, IDisposable
	{
		public AlternateElements() : base(new List<AlternateElement>())
		{
		}

		public AlternateElements(IEnumerable<AlternateElement> elements) : base(elements.ToList())
		{
		}

		public AlternateElements(IList<AlternateElement> list) : base(list)
		{
		}

		public AlternateElements(AlternateElements elements, SharpDX.Matrix3x2 transform) : this(Clone(elements, transform))
		{
		}

		public static IEnumerable<AlternateElement> Clone(AlternateElements elements, SharpDX.Matrix3x2 transform)
		{
			// The Select is lazy, so each enumeration builds new elements; the chained constructor
			// runs ToList once, so its clones are created exactly once.
			return elements.Select(e => new AlternateElement(e, transform));
		}

		public AlternateElement DetermineElement(float scaleFactor)
		{
			// Returns null when no element matches, including on an empty list.
			return this.FirstOrDefault(e => e.TestScaleFactor(scaleFactor) && e.IsRendering);
		}

		public void Dispose()
		{
			foreach (AlternateElement element in this)
			{
				element.Dispose();
			}
		}
	}
}
