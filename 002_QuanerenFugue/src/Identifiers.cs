/*
 * Key names that Host and Client share for the module domain's data slots.
 */
namespace Quaneren.Fugue
{
	public static class Identifiers
	{
		public const string HostPipeNameArgumentName = "Quaneren.Fugue.Arguments.HostPipeName";
		public const string InputArgumentName = "Quaneren.Fugue.Arguments.Input";
	}
}
