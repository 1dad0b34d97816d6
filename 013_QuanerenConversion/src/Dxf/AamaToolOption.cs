/*
 * Three choices for an AAMA tool: Mark, Reference or Ignore.
 */
using System.ComponentModel;
namespace Quaneren.Conversion.Dxf
{
	public enum AamaToolOption
	{
		[Description("Mark")]
		Mark,
		[Description("Reference")]
		Reference,
		[Description("Ignore")]
		Ignore
	}
}
