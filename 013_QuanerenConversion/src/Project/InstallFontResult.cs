/*
 * Declares a three-member enum of result values.
 */
namespace Quaneren.Conversion.Project {
	public enum InstallFontResult {

		/// <summary>
		/// As the first member, None equals zero, the default for an unset value.
		/// </summary>
		None,
		Installed,
		Skip

	}
	
}
