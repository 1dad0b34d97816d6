/*
 * Code-behind for the parts bar control; it does nothing beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Quaneren.Core;
using Quaneren.Core.Entities.Parts;
using Quaneren.PartLibrary.Composition;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.PartLibrary.LibraryManagement.GroupDescriptions;
using Quaneren.PartLibrary.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.DockingInterface;
using Quaneren.Presentation.Core.ExtensionMethods;
using Microsoft.Win32;
using Unity;

namespace Quaneren.PartLibrary.LibraryManagement
{
	/// <summary>
	/// Interaction logic for PartsBar.xaml
	/// </summary>
	public partial class PartsBar : UserControl
	{
		public PartsBar()
		{
			// Must run first so the elements named in the markup exist before anything else uses
			// them.
			InitializeComponent();
		}

	}
}
