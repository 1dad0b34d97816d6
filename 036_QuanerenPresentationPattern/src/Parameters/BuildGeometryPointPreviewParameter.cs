using System.Collections.ObjectModel;

namespace Quaneren.Presentation.Pattern.Parameters
{
	/// <summary>
	/// Used to build the presentation of geometry points.
	/// </summary>
	public class BuildGeometryPointPreviewParameter
	{
		/// <summary>
		/// The collection is stored by reference, not copied, and may be null.
		/// </summary>
		public BuildGeometryPointPreviewParameter(ReadOnlyCollection<GeometryPoint> geometryPoints, bool isVisible)
		{
			GeometryPoints = geometryPoints;
			IsVisible = isVisible;
		}

		public ReadOnlyCollection<GeometryPoint> GeometryPoints { get; }
		public bool IsVisible { get; }
	}
}
