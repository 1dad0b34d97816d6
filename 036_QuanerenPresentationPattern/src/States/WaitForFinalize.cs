using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.States
{
	/// <summary>
	/// Marker state with no data.
	/// </summary>
	public class WaitForFinalize : State
	{
	}
}
