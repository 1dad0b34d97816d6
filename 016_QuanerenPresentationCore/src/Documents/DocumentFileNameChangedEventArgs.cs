/*
 * Holds a pair of old and new file names, neither of which is checked for null.
 */
namespace Quaneren.Presentation.Core.Documents
{
	public class DocumentFileNameChangedEventArgs
	{
		public DocumentFileNameChangedEventArgs(string oldFileName, string newFileName)
		{
			OldFileName = oldFileName;
			NewFileName = newFileName;
		}
		public string OldFileName { get; }
		public string NewFileName { get; }
	}
}
