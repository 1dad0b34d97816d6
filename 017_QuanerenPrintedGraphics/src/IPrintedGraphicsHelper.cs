/*
 * Read-only access to the printed-graphics settings, a fiducial diameter and the current list of
 * image sections.
 */
using System.Collections.Generic;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Vision.ImageProcessing;

namespace Quaneren.PrintedGraphics
{
  public interface IPrintedGraphicsHelper
  {
    IPrintedGraphicsSettings Settings { get; }

    double FiducialDiameter { get; }

    IReadOnlyList<ImageSection> CurrentSections { get; }
  }
}
