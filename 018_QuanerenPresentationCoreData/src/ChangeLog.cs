namespace Quaneren.Presentation.Core.Data {
	/// <summary>
	/// Format revisions of the settings written with atomic serialization. Each value is the version
	/// number an AtomicVersion is registered under and the element builders write.
	/// </summary>
	public static class ChangeLog {
		/// <summary>
		/// First revision of the common preset format (GridColorPresetSettingsXml.Constants.V0001).
		/// </summary>
		public const int Common_Preset_Rev0001_Date = 1;
	}
}
