namespace Quaneren.CadShotVision.IO
{
	/// <summary>
	/// Enum CadShotImageSource
	/// </summary>
	public enum CadShotImageSource { VisionSystem, Scanner, Mobile }

	/// <summary>
	/// Enum OutputFileType
	/// </summary>
	public enum OutputFileType { Dxf, CadShot, Pdf, Ask }
}
