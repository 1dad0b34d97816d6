using System;
using System.Linq;
using System.Windows;

namespace Quaneren.Core
{
  /// <summary>
  /// Object providing settings that will be common across applications derived from NestFab2.
  /// </summary>
  public interface ISettingsBase
  {
    /// <summary>Gets or Sets the MainWindowSize.</summary>
    Size MainWindowSize { get; set; }
    /// <summary>Gets or Sets the MainWindowLocation.</summary>
    Point MainWindowLocation { get; set; }
    /// <summary>Gets or Sets the MainWindowMaximized.</summary>
    bool MainWindowMaximized { get; set; }
    /// <summary>Gets the UiCulture.</summary>
    string UiCulture { get; }
  }
}
