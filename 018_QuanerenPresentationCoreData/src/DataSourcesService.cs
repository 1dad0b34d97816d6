/*
 * Groups five data sources (tools, sorting options, plotting options, priority list, templates)
 * behind one object, so consumers take a single dependency; the sources are fixed at construction
 * and exposed through get-only properties.
 */
namespace Quaneren.Presentation.Core.Data {
	public class DataSourcesService {
		public DataSourcesService(IToolCollectionSource source1, ISortingOptionsSource source2, IPlottingOptionsSource source3, IPriorityListSource source4, ITemplatesDataSource source5) {
			// Any null source throws before a property is assigned, so an instance never holds a
			// missing source.
			if (source1 == null || source2 == null || source3 == null || source4 == null || source5 == null) {
				throw new System.NullReferenceException("A required dependency was null.");
			}

			this.ToolCollectionSource = source1;
			this.SortingOptionsSource = source2;
			this.PlottingOptionsSource = source3;
			this.PriorityListSource = source4;
			this.TemplatesDataSource = source5;
		}

		public IToolCollectionSource ToolCollectionSource { get; }
		public ISortingOptionsSource SortingOptionsSource { get; }
		public IPlottingOptionsSource PlottingOptionsSource { get; }
		public IPriorityListSource PriorityListSource { get; }
		public ITemplatesDataSource TemplatesDataSource { get; }
	}
}
