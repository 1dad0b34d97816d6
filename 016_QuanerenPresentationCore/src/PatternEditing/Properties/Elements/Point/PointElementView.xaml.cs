/*
 * Code-behind for the point element view; the constructor only loads the XAML markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Point
{
	/// <summary>
	/// Interaction logic for PointElementView.xaml
	/// </summary>
	public partial class PointElementView : UserControl
	{
		public PointElementView()
		{
			InitializeComponent();
		}
	}
}
