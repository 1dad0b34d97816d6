// Stand-in for the Scapos nesting engine wrapper ScaposInterop (no registry serves it): the value types
// Quaneren.Nesting hands to the engine and the solution types it reads back.
using System.Collections.Generic;

namespace Quaneren.Nesting.Scapos
{
    public struct Point
    {
        public double X;
        public double Y;

        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>A pattern to nest: its perimeter, rotation, flip, quota, group and stripe data.</summary>
    public struct PatternParameters
    {
        public List<Point> Perimeter;
        public int PerimeterLength;
        public double RotationStep;
        public double RotationTolerance;
        public int FlipState;
        public int Quota;
        public int Group;
        public Point StripeOffset;
        public Point StripeAlignmentPoint;
    }

    /// <summary>A fixed shape on one of the nests (a placed copy, a flaw or the area outside a hide).</summary>
    public struct ObstructionParameters
    {
        public List<Point> Perimeter;
        public int PerimeterLength;
        public double RotationStep;
        public double RotationTolerance;
        public int FlipState;
        public int Quota;
        public Point Offset;
        public int NestIndex;
    }

    /// <summary>A solution: its nests and how good it is.</summary>
    public class ManagedProjectSolution
    {
        public List<ManagedNestSolution> nests = new List<ManagedNestSolution>();
        public double yield;
        public double targetTime;
        public double targetYield;
        public bool timeLimited;
    }

    /// <summary>One nest, used nest_multiplicity times: for each copy its pattern index, angle and move.</summary>
    public class ManagedNestSolution
    {
        public int nest_multiplicity;
        public int totalCopies;
        public List<int> polygonIndexReference = new List<int>();
        public List<double> angles = new List<double>();
        public List<double> x_translations = new List<double>();
        public List<double> y_translations = new List<double>();
    }
}

namespace Quaneren.Nesting.Scapos.ScaposInterop
{
    /// <summary>The engine's AutoNester as Quaneren.Nesting's dialog reaches it through this namespace.</summary>
    public static class AutoNester
    {
        public static void Cancel()
        {
            global::ScaposInterop.AutoNester.Cancel();
        }
    }
}
