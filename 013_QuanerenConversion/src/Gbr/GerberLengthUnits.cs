/*
 * Gerber length units: hundredths or thousandths of an inch, or tenths of a millimeter.
 */
using System.ComponentModel;
namespace Quaneren.Conversion.Gbr
{
	public enum GerberLengthUnits
	{
		[Description("GerberInchHundredthsLabel")]
		InchHundredths,
		[Description("GerberInchThousandthsLabel")]
		InchThousandths,
		[Description("GerberMillimeterTenthsLabel")]
		MillimeterTenths
	}
}
