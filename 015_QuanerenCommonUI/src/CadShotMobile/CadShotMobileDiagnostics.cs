using System.IO.Compression;
using Quaneren.Common.UI.About.Diagnostics;

namespace Quaneren.Common.UI.CadShotMobile
{
	/// <summary>
	/// Encapsulates the collection of common diagnostic data stored by CAD-SHOT Mobile
	/// </summary>
	public class CadShotMobileDiagnostics : Diagnostics
	{
		#region Protected Methods

		/// <summary>
		/// Retrieves the application name.
		/// </summary>
		protected override string ProductName => CadShotMobileConstants.CadShotMobileName;

		/// <summary>
		/// Allows a product to include their specific data in the archive of diagnostic data
		/// </summary>
		/// <param name="zip">The archive storing the diagnostic data</param>
		/// <param name="isClosing">Indicates that the process is under way that could terminate the app</param>
		protected override void AddDiagnosticData( ZipArchive zip, bool isClosing )
		{
			//CadShotMobile data:
			if ( CadShotMobileServerUtility.IsLegacyVersion() )
			{
				// Legacy installs keep all data in one folder, so no separate server folder is
				// archived.
				AddDirectoryToArchive( zip, CadShotMobileConstants.CadShotMobileV1DataPath, CadShotMobileConstants.CadShotMobileName );
			}
			else
			{
				// Version 2 splits client and server data, and each is stored in the archive under
				// its own product name.
				AddDirectoryToArchive( zip, CadShotMobileConstants.CadShotMobileV2DataPath, CadShotMobileConstants.CadShotMobileName );

				//Server data:
				AddDirectoryToArchive( zip, CadShotMobileConstants.CadShotMobileV2ServerDataPath, CadShotMobileConstants.CadShotServerName );
			}
		}

		#endregion
	}
}
