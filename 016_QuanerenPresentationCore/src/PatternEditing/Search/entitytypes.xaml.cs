namespace Quaneren.Presentation.Core.PatternEditing.Search
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for EntityTypes.xaml
	/// </summary>
	public partial class EntityTypes : UserControl
	{
		/// <summary>
		/// The visual tree and bindings come from the markup, so the constructor only loads it.
		/// </summary>
		public EntityTypes()
		{
			this.InitializeComponent();
		}
	}
}
