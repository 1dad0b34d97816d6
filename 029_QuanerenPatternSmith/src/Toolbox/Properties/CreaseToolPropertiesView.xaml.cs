using System.Windows.Controls;

namespace Quaneren.PatternSmith.Toolbox.Properties
{
	public partial class CreaseToolPropertiesView : UserControl
	{
		/// <summary>
		/// This view has no members of its own; the crease settings are edited through
		/// CreaseToolProperties.
		/// </summary>
		public CreaseToolPropertiesView()
		{
			InitializeComponent();
		}
	}
}
