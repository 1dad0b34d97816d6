/*
 * Guide tool marker states: None, Add or Remove.
 */
namespace Quaneren.Presentation.Pattern.Tools.Guides
{
    public enum GuideToolMarker
	{
        None,

		Add,

		Remove
	}
}
