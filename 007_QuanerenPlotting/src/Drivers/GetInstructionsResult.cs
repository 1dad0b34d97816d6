/*
 * Holds the result of turning work into instructions: the output lines as a read-only view, plus
 * the tool, max speed and location in effect at the end. WithOutput swaps the lines while keeping
 * the other three values.
 */
namespace Quaneren.Plotting.Drivers
{
	using System.Collections.ObjectModel;

	using Core.Geometry;
	using Core.Mathematics;
	using Core.Plotting;

	public struct GetInstructionsResult
	{
		public GetInstructionsResult(System.Collections.Generic.List<string> output, Tool finalTool, PositiveDouble finalMaxSpeed, Point2d finalLocation)
		{
			// AsReadOnly wraps the given list rather than copying it, so later changes to that
			// list show through Output.
			Output = output.AsReadOnly();
			FinalLocation = finalLocation;
			FinalTool = finalTool;
			FinalMaxSpeed = finalMaxSpeed;
		}

		public Tool FinalTool { get; }

		public PositiveDouble FinalMaxSpeed { get; }

		public Point2d FinalLocation { get;  }

		public ReadOnlyCollection<string> Output { get; }

		public GetInstructionsResult WithOutput(System.Collections.Generic.List<string> output)
		{
			return new GetInstructionsResult(output, FinalTool, FinalMaxSpeed, FinalLocation);
		}
	}
}
