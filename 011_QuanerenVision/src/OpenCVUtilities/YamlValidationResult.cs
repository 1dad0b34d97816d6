namespace Quaneren.Vision.OpenCVUtilities
{
  /// <summary>
  /// Outcome of checking a YAML calibration file; only Success means the file can be used, every
  /// other value marks a separate failure point.
  /// </summary>
  public enum YamlValidationResult
  {
    /// <summary>
    /// No issue with the yaml validity.
    /// </summary>
    Success,
    /// <summary>
    /// The path provided is null, empty or whitespace
    /// </summary>
    InvalidArguments,
    /// <summary>
    /// The specified has provided is invalid or incomplete.
    /// </summary>
    FileNotFound,
    /// <summary>
    /// Unable to open the specified file path.
    /// </summary>
    UnableToOpenFile,
    /// <summary>
    /// An error was encountered trying to read the file.
    /// The exception error can be found in the log.
    /// </summary>
    ErrorReadingFile,
    /// <summary>
    /// The file does not contain data.
    /// This should never occur since a data line must be empty. We set a buffer to ensure a data section is defined.
    /// </summary>
    InvalidData,
    /// <summary>
    /// The data in file was not valid. Base on our buffer policies, there should never be an issue with data.
    /// Though it could happen from manual editing.
    /// </summary>
    IncompleteData
  }
}
