using Quaneren.Presentation.Core.Rendering;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;

namespace Quaneren.CadShotVision.Presentation.Ribbon
{
	/// <summary>
	/// The ribbon view interaction logic.
	/// </summary>
	public partial class ViewRibbonView : UserControl
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ViewRibbonView()
		{
			// Loads the empty XAML layout; the control has no code-behind logic.
			InitializeComponent();
		}
	}
}
