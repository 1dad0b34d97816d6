/*
 * Shared constants for tool type names, motion tolerances and sampling steps, plus the integer
 * codes for machine commands.
 */
using System.Collections.Generic;

namespace Quaneren.MotionControl.Engine
{
    public static class Constants
    {
        public const string FreeToolType = "Free";
        public const string DrillToolType = "Drill";
        public const string MarkToolType = "Mark";
        public const string Steered1ToolType = "Steered 1";
        public const string Steered2ToolType = "Steered 2";

        public const int FreeToolIndex = -1;

        // PI*2
        public const double Tau = 6.283185307179586;   

        public const double MotionTolerance = 0.000001;
        public const double TangentTolerance = 0.0028;
        public const double HeartBeatTime = 0.0002;
        public const int FilletTestIterations = 5;

        /// <summary>
        /// The precise step below is twenty times finer than this one (0.002 / 0.0001 = 20).
        /// </summary>
        public const double CurvatureTIncrement = 0.002;

        public const double PreciseCurvatureTIncrement = 0.0001;

        public const int MinimumBezierTangentsPerSegment = 20;

        public const double MaxContinuousBezierCurvature = 300;

        public const double PrintToolTextAcceleration = 20;
        public const double PrintToolTextVelocity = 5;
        
        /// <summary>
        /// Command codes run consecutively from 0 to 15, each used once. ElementResult names only
        /// codes 0 to 8 and reports the rest as "unknown".
        /// </summary>
        public const int EndJobCommand = 0;
        public const int RaiseToolCommand = 1;
        public const int LowerToolCommand = 2;
        public const int TurnOnToolCommand = 3;
        public const int TurnOffToolCommand = 4;
        public const int RelayCommand = 5;
        public const int JobControlCommand = 6;
        public const int ToolChangePositionCommand = 7;
        public const int SelectToolCommand = 8;
        public const int SetDpiCommand = 9;
        public const int QueuePrintedElementCommand = 10;
        public const int PrintQueuedCommand = 11;
        public const int SetPrinterSpeedsCommand = 12;
        public const int ClearPrinterSpeedsCommand = 13;
        public const int RaiseGripperCommand = 14;
        public const int LowerGripperCommand = 15;

        /// <summary>
        /// Lists the five tool type names in a different order from their declarations, with Drill
        /// last. It is a static field rather than a constant, so it can be reassigned at run time.
        /// </summary>
        public static IEnumerable<string> ToolTypes = new[] { FreeToolType, MarkToolType, Steered1ToolType, Steered2ToolType, DrillToolType };
    }
}
