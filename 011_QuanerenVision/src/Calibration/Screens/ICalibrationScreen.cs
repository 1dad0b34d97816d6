/*
 * Members a calibration screen exposes: header, prompt text and optional prompt icon.
 */
using System.Windows.Media;

namespace Quaneren.Vision.Calibration.Screens
{
  public interface ICalibrationScreen
  {
    bool ShowPromptIcon { get; }
    ImageSource PromptIcon { get; }
    string Prompt { get; }
    string Header { get; }
  }
}
