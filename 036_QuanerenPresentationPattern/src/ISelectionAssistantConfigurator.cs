// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Provides methods for a derived class to supply a <see cref="SelectionAssistantConfiguration" />.
	/// </summary>
	/// <remarks>
	/// Implementers should have an initial configuration whenever possible.
	/// </remarks>
	public interface ISelectionAssistantConfigurator
	{
		#region Methods
		/// <summary>
		/// Returns the <see cref="SelectionAssistantConfiguration" /> that the derived class supplies.
		/// </summary>
		SelectionAssistantConfiguration GetSelectionAssistantConfiguration();
		#endregion
	}
}
