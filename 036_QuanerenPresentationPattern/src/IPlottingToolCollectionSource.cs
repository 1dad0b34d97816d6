// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Provides methods for a derived class to assign a <see cref="PlottingToolItem" /> to <see cref="GeometryPoint" />.
	/// </summary>
	public interface IPlottingToolCollectionSource
	{
		#region Methods
		/// <summary>
		/// Assigns the specified <see cref="PlottingToolItem" /> to a <see cref="GeometryPoint" />.
		/// </summary>
		/// <param name="toolItem">The <see cref="PlottingToolItem" /> to assign.</param>
		void AssignPlottingTool(PlottingToolItem toolItem);
		#endregion
	}
}
