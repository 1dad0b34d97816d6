/*
 * Read results: NoError, end of file, or a failed line read.
 */
namespace Quaneren.Conversion.Pan
{
	public enum EastmanError
	{
		NoError,
		Eof,
		ReadLine
	}
}
