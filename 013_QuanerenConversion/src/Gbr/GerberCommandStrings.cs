/*
 * Holds the fixed command strings used for pen, cutter, drill, punch and origin commands and for
 * the file identifier; each one ends with an asterisk.
 */
namespace Quaneren.Conversion.Gbr
{
	public class GerberCommandStrings
	{
		// Drawing Commands
		public const string PenDown = "D1*";
		public const string PenUp = "D2*";

		// Known Header Items
		public const string FileIdentifier = "H1*";

		// Tools Usage
		public const string EndTable = "M0*";
		public const string CutterDown = "M14*";
		public const string CutterUp = "M15*";
		public const string NormalVelocity = "M26*";
		public const string Drill = "M43*";
		public const string Punch = "M44*";

		// Origin
		public const string Origin = "M70*";
	}
}
