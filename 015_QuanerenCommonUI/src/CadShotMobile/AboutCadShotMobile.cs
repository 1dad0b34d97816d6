using Quaneren.Common.UI.About;
using Quaneren.Common.UI.CadShot;

namespace Quaneren.Common.UI.CadShotMobile
{
	/// <summary>
	/// Provides information for Auto CAD-SHOT Mobile about this product, its version number, contact information, links, etc.
	/// </summary>
	public sealed class AboutCadShotMobile : AboutProduct
	{
		#region Constructor

		/// <summary>
		/// Passes false as the base's third argument and stores the version again so the override
		/// can return it.
		/// </summary>
		public AboutCadShotMobile( string productName, string version ) : base( productName, version, false )
		{
			Version = version;
		}

		#endregion

		#region Overrides

		public override string Version { get; }
		/// <summary>
		/// The link is read from the resource string, so it follows the active resource culture.
		/// </summary>
		public override string AboutProductUrl => CadShotResources.CadShotWebsiteUrl;

		#endregion
	}
}
