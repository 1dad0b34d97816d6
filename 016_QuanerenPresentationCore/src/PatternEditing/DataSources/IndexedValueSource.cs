/*
 * Adds an integer index to SimpleValueSource, pairing a value of any type T with that index.
 */
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class IndexedValueSource<T> : SimpleValueSource<T>
	{
		public IndexedValueSource(EntityVisual visual, T value, int index)
			: base(visual, value)
		{
			Index = index;
		}

		public int Index { get; private set; }
	}
}
