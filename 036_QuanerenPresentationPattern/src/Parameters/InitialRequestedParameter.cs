using System;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Parameters
{
	/// <summary>
	/// Carries only the data source used for the first load of visuals.
	/// </summary>
	public class InitialRequestedParameter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InitialRequestedParameter"/> class with the specified values to create a new <see cref="InitialRequestedParameter"/> instance.
		/// </summary>
		/// <param name="dataSource">A <see cref="EntityVisualDataSource"/> instance to use for data initial.</param>
		public InitialRequestedParameter(EntityVisualDataSource dataSource)
		{ 
			// A null data source throws here instead of failing later where DataSource is read.
			DataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
		}
		public EntityVisualDataSource DataSource { get; }
	}
}
