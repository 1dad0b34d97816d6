/*
 * Holds a read-only list of geometry handles for a visual, accepted either as a params array or as
 * any enumerable.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class HandleCollectionSource : VisualSource
	{
		public HandleCollectionSource(EntityVisual visual, params GeometryHandle[] handles)
			: base(visual)
		{
			Handles = handles.ToList().AsReadOnly();
		}

		/// <summary>
		/// ToList reads the enumerable once, so a lazy sequence is evaluated here and later changes
		/// to it are not seen.
		/// </summary>
		public HandleCollectionSource(EntityVisual visual, System.Collections.Generic.IEnumerable<GeometryHandle> handles) : base(visual)
		{
			Handles = handles.ToList().AsReadOnly();
		}

		public ReadOnlyCollection<GeometryHandle> Handles { get; private set; }
	}
}
