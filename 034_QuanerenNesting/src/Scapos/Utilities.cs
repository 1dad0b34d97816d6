/*
 * Static helpers for the Scapos engine. Both dongle methods only show an information message from
 * the resources, and GetScaposPerimeter turns a polygon into the point sequence passed to the
 * engine.
 */
namespace Quaneren.Nesting.Scapos
{
  using System.Collections.Generic;
  using System.Linq;
  using System.Security.Cryptography;
  using System.Windows;
  using Quaneren.Core.Geometry;
  using Quaneren.Nesting.Properties;
  using Quaneren.Presentation.Core;
  using static Quaneren.Presentation.Core.UniformMessageBox;
  using Quaneren.Nesting.Scapos.ScaposInterop;

  //
  // Utilities class:
  //

  public static class Utilities
  {

    public static void DisplayScaposDongleUpdateCode()
    {
      UniformMessageBox.ShowInformation(Resources.FunctionalityDisabled);
    }

    public static void UpdateScaposDongle(string code)
    {
      UniformMessageBox.ShowInformation(Resources.FunctionalityDisabled);
    }

    public static IEnumerable<Point2d> GetScaposPerimeter(Poly2d perimeter)
    {
      // When PS2005Area is positive, the reversed polygon is used. Either way, Take yields Count -
      // 1 points and leaves out the last one; a 5-point polygon gives 4 points.
      return (Poly2d.PS2005Area(perimeter) > 0
          ? perimeter.Reverse
          : perimeter).Take(perimeter.Count - 1);
    }

  }// Utilities class
}
