using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.States
{
	/// <summary>
	/// Marker state with no data of its own.
	/// </summary>
	public class RightTriangleDrag : State
	{
	}
}
