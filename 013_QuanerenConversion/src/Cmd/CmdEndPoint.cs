/*
 * Reads one end point from a fixed-width command line: the five 10-character fields starting at
 * columns 10, 20, 30, 40 and 50 become X, Y, Lead, U1 and U2. Instances come only from
 * ReadCmdEndPoint, because the constructor is private.
 */
using System.Diagnostics;
using System.Globalization;
using Quaneren.Core.Mathematics;

namespace Quaneren.Conversion.Cmd
{
  [DebuggerDisplay("{DebuggerDisplay,nq}")]
  class CmdEndPoint
  {
    #region constructors

    private CmdEndPoint(double x = double.NaN, double y = double.NaN, double lead = double.NaN, double u1 = double.NaN, double u2 = double.NaN)
    {
      X = x;
      Y = y;
      Lead = lead;
      U1 = u1;
      U2 = u2;
    }

    #endregion

    #region static members

    public static double ReadCmdValue(string commandLine, int start, bool convertCmToInches = true)
    {
      double value = double.NaN;
      double tryValue;
      // A field cut short by the end of the line, or text that fails to parse, leaves NaN. For
      // example, a 45-character line gives NaN for both U1 and U2.
      if (commandLine.Length >= start + 10 && commandLine.Substring(start, 10).Trim().TryParse(NumberFormatInfo.InvariantInfo, out tryValue))
      {
        value = tryValue;
        // Dividing by 2.54 turns centimetres into inches, so 5.08 becomes 2.0.
        if (convertCmToInches) value /= 2.54;
      }

      return value;
    }

    public static CmdEndPoint ReadCmdEndPoint(string commandLine)
    {
      return new CmdEndPoint()
      {
        X = ReadCmdValue(commandLine, 10),
        Y = ReadCmdValue(commandLine, 20),
        Lead = ReadCmdValue(commandLine, 30),
        U1 = ReadCmdValue(commandLine, 40),
        U2 = ReadCmdValue(commandLine, 50),
      };
    }


    #endregion

    #region properties

    public double X { get; private set; }
    public double Y { get; private set; }
    public double Lead { get; private set; }
    public double U1 { get; private set; }
    public double U2 { get; private set; }
    #endregion
  }
}
