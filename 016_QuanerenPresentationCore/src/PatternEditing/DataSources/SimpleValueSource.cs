/*
 * Adds a single value of any type T to VisualSource; IndexedValueSource builds on it.
 */
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class SimpleValueSource<T> : VisualSource
	{
		public SimpleValueSource(EntityVisual visual, T value)
			: base(visual)
		{
			Value = value;
		}

		public T Value { get; private set; }
	}
}
