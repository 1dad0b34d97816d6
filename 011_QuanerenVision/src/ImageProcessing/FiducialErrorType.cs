/*
 * Three fiducial error kinds: MisMapped, UnMappedDesign and UnMappedEditor.
 */
namespace Quaneren.Vision.ImageProcessing
{
  public enum FiducialErrorType
  {
    MisMapped,
    UnMappedDesign,
    UnMappedEditor
  }
}
