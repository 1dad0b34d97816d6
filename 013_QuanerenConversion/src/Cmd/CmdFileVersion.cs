/*
 * Names the two CMD file format versions, Version3 and Version4.
 */
namespace Quaneren.Conversion.Cmd
{
	public enum CmdFileVersion
	{
		Version3,
		Version4
	}
}
