using Quaneren.Core.Nesting.Materials;

namespace Quaneren.Conversion.Psxml {

	/// <summary>
	/// Selects an appropriate material template.
	/// </summary>
	/// <param name="fileTemplate">The material template present in the loaded PSX file. Can be <code>null</code>.</param>
	/// <param name="libraryTemplate">The material template present in the library. Can be <code>null</code>.</param>
	/// <param name="remainingCount">The number of material templates still to go through.</param>
	public delegate MaterialTemplate MaterialTemplateSelector ( MaterialTemplate fileTemplate, MaterialTemplate libraryTemplate, int remainingCount );

}
