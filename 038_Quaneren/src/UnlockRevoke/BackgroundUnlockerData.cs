using System.Threading;

namespace UnlockRevoke
{
	/// <summary>
	/// A struct, so copies share the same CancellationTokenSource, while flag and path changes on a
	/// copy do not reach the original.
	/// </summary>
	public struct BackgroundUnlockerData
	{
		/// <summary>
		/// The CancellationTokenSource
		/// </summary>
		public CancellationTokenSource CancellationToken;

		/// <summary>
		/// If true use a shorter timeout
		/// </summary>
		public bool UseShortTimeout;

		/// <summary>
		/// If true use the staginghost
		/// </summary>
		public bool UseStagingHost;

		/// <summary>
		/// The unlock file
		/// </summary>
		public string UnlockFilePath;
	}
}
