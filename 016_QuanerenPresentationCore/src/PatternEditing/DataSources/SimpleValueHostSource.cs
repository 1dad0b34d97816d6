/*
 * Adds a single value of type T to HostSource, giving a tool the visual, the host and the value
 * together.
 */
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class SimpleValueHostSource<T> : HostSource
	{
		public SimpleValueHostSource(EntityVisual visual, IToolHost host, T value)
			: base(visual, host)
		{
			Value = value;
		}

		public T Value { get; private set; }
	}
}
