/*
 * An empty type that carries no data.
 */
namespace Quaneren.Presentation.Pattern.Parameters
{
	public class DestroyVisualPreviewParameter
	{
	}
}
