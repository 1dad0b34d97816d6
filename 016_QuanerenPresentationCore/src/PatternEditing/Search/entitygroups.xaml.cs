namespace Quaneren.Presentation.Core.PatternEditing.Search
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for EntityGroups.xaml
	/// </summary>
	public partial class EntityGroups : UserControl
	{
		/// <summary>
		/// The visual tree and bindings come from the markup, so the constructor only loads it.
		/// </summary>
		public EntityGroups()
		{
			this.InitializeComponent();
		}
	}
}
