using System.Windows;
// ReSharper disable UnusedMember.Global

// ReSharper disable once CheckNamespace
namespace Plugin.Slicer.Views
{
	/// <summary>
	/// How a slice line is drawn: plain, highlighted, or while being dragged.
	/// </summary>
	internal enum LineDisplayMode
	{
		Normal,
		Highlighted,
		Moving
	}
}
