/*
 * Parameter class with no members beyond an empty public constructor.
 */
namespace Quaneren.Presentation.Core.Editors.Parameters
{
	public class RemoveSpatialGridVisualParameter
	{
		public RemoveSpatialGridVisualParameter()
		{

		}
	}
}
