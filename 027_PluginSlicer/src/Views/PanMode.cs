/*
 * Two states: not panning, or a pan in progress.
 */
namespace Plugin.Slicer.Views
{
	enum PanMode
	{
		None,Panning
	}
}
