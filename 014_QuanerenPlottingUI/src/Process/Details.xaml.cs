/*
 * Code-behind for the Details user control, whose constructor only loads the content defined in
 * its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Rendering;

namespace Quaneren.Plotting.UI.Process
{
	/// <summary>
	/// Interaction logic for Details.xaml
	/// </summary>
	public partial class Details : UserControl
	{
		public Details()
		{
			InitializeComponent();
		}
	}
}
