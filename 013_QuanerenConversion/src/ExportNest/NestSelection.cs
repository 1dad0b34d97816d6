/*
 * Which nests an export covers: all or selected nests on the current material, or the current
 * nest.
 */
using System.ComponentModel;
namespace Quaneren.Conversion.ExportNest
{
	public enum NestSelection
	{
		[Description("AllNestsOnCurrentMaterial")]
		AllNests,
		[Description("SelectedNestsOnCurrentMaterial")]
		SelectedNests,
		[Description("CurrentNest")]
		CurrentNest
	}
}
