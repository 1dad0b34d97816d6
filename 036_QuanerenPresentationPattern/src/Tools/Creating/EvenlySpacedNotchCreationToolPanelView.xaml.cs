/*
 * Code-behind for a WPF user control whose only logic loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;


namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public partial class EvenlySpacedNotchCreationToolPanelView : UserControl
	{
		#region Constructor

		public EvenlySpacedNotchCreationToolPanelView()
		{
			// Builds the XAML-declared elements; named child fields stay null until this runs.
			InitializeComponent();
		}

		#endregion
	}
}
