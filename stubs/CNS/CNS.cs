// Stand-in for the Forge nesting engine CNS (in-process library, no registry serves it): the types and
// functions Quaneren.Nesting's Forge code calls, computed from the launching order it is given
// (Placement.cs places the parts). The monthly key given to UnLockLaunchingOrder is neither checked
// nor made here; the product's own licence gates stay where they are.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CNS;

namespace Quaneren.Nesting.Forge
{
    /// <summary>
    /// The engine's functions, and its handle and value types, as the callers name them
    /// (<c>CNS.Order</c>, <c>CNS.Status.Ok</c>, <c>CNS.AddPart(...)</c>). Angles are in degrees,
    /// counter-clockwise; a placed part is its contour rotated about its own origin and then moved
    /// so that origin lands on the reported x, y.
    /// </summary>
    public static class CNS
    {
        public enum Status
        {
            Ok,
            IntermediateResult,
            Canceled,
        }

        /// <summary>A contour vertex; left_deflection is carried but not used for placing.</summary>
        public struct Element
        {
            public double x;
            public double y;
            public double left_deflection;
        }

        public struct Point
        {
            public double x;
            public double y;
        }

        /// <summary>A launching order: the parts to place and the sheets to place them on.</summary>
        public sealed class Order
        {
            internal readonly List<Part> Parts = new List<Part>();
            internal readonly List<Sheet> Sheets = new List<Sheet>();
            internal double InterpartGap;
            internal int LeatherQualities;
            internal bool Deleted;

            internal Order()
            {
            }
        }

        public sealed class Part
        {
            internal Order Order;
            internal int Quota;
            internal Pt[] Contour;
            internal string UserString = string.Empty;
            internal readonly List<int> Qualities = new List<int>();
            internal bool AuthorizationsSet;
            internal bool Rotate;
            internal double Step;
            internal readonly List<double[]> SpecificRanges = new List<double[]>();
            internal Strip StripX;
            internal Strip StripY;

            public Part()
            {
            }
        }

        /// <summary>A sheet handle of the order (see Sheet.cs for what it holds).</summary>
        public sealed class Sheet : global::CNS.Sheet
        {
            internal Sheet(Order order, int multiplicity)
                : base(multiplicity)
            {
            }
        }

        public sealed class Computation
        {
            internal readonly BlockingCollection<Tuple<Status, Solution, Exception>> Results =
                new BlockingCollection<Tuple<Status, Solution, Exception>>();
            internal readonly CancellationTokenSource Cancellation = new CancellationTokenSource();
            internal Task Worker;
            internal Status? Final;
            internal Solution Current;

            internal Computation()
            {
            }
        }

        public sealed class Solution
        {
            internal readonly List<Nesting> Nestings = new List<Nesting>();

            internal Solution()
            {
            }
        }

        /// <summary>One layout on one sheet, used Multiplicity times.</summary>
        public sealed class Nesting
        {
            internal Sheet Sheet;
            internal int Multiplicity = 1;
            internal readonly List<Placed> Parts = new List<Placed>();

            internal Nesting()
            {
            }
        }

        #region Launching order

        public static Order NewLaunchingOrder()
        {
            return new Order();
        }

        public static void DeleteLaunchingOrder(Order order)
        {
            CheckOrder(order);
            order.Deleted = true;
            order.Parts.Clear();
            order.Sheets.Clear();
        }

        /// <summary>Leather mode with the given number of qualities; quality 0 is the best.</summary>
        public static void SetLeatherMode(Order order, int numberOfQualities)
        {
            CheckOrder(order);
            order.LeatherQualities = numberOfQualities;
        }

        public static void SetInterpartGap(Order order, double gap)
        {
            CheckOrder(order);
            order.InterpartGap = Math.Max(0, gap);
        }

        /// <summary>The stand-in takes the key as given: it neither checks nor derives one.</summary>
        public static void UnLockLaunchingOrder(Order order, int key)
        {
            CheckOrder(order);
        }

        #endregion

        #region Parts

        public static Part AddPart(Order order, int quota, Element[] contour)
        {
            CheckOrder(order);
            Part part = new Part { Order = order, Quota = Math.Max(0, quota), Contour = ToContour(contour) };
            order.Parts.Add(part);
            return part;
        }

        public static void SetPartUserString(Part part, string userString)
        {
            CheckPart(part).UserString = userString ?? string.Empty;
        }

        public static string GetPartUserString(Part part)
        {
            return CheckPart(part).UserString;
        }

        /// <summary>
        /// The part needs material of this quality or better where the zone lies; the stand-in
        /// applies the best quality asked for to the whole part.
        /// </summary>
        public static void AddLeatherQualityZoneInPart(Part part, int quality, Element[] zone)
        {
            CheckPart(part);
            ToContour(zone);
            part.Qualities.Add(quality);
        }

        /// <summary>
        /// Rotation of the part: not at all, freely (a step of 0), or by multiples of the step in
        /// degrees. The stand-in places by outline bounds, on which a flip changes nothing, so it
        /// never flips.
        /// </summary>
        public static void SetPartAuthorizations(Part part, bool flip, bool rotate, double stepDegrees)
        {
            CheckPart(part);
            part.AuthorizationsSet = true;
            part.Rotate = rotate;
            part.Step = stepDegrees;
        }

        /// <summary>Adds an allowed range of angles, in degrees.</summary>
        public static void AddPartSpecificAuthorizations(Part part, bool flip, double minDegrees, double maxDegrees)
        {
            CheckPart(part);
            part.SpecificRanges.Add(new[] { Math.Min(minDegrees, maxDegrees), Math.Max(minDegrees, maxDegrees) });
        }

        /// <summary>The part's reference point must land on x = offset + k * repeat.</summary>
        public static void SetPartStripXconstraint(Part part, Point reference, double offset, double repeat)
        {
            CheckPart(part).StripX = new Strip(new Pt(reference.x, reference.y), offset, repeat);
        }

        /// <summary>The part's reference point must land on y = offset + k * repeat.</summary>
        public static void SetPartStripYconstraint(Part part, Point reference, double offset, double repeat)
        {
            CheckPart(part).StripY = new Strip(new Pt(reference.x, reference.y), offset, repeat);
        }

        #endregion

        #region Sheets

        /// <summary>A width by height sheet from (0, 0), available multiplicity times.</summary>
        public static Sheet AddSheet(Order order, int multiplicity, double width, double height)
        {
            CheckOrder(order);
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("A sheet needs a positive width and height.");
            }

            Sheet sheet = new Sheet(order, multiplicity) { Width = width, Height = height };
            order.Sheets.Add(sheet);
            return sheet;
        }

        /// <summary>A sheet bounded by a polygon, in the polygon's own coordinates.</summary>
        public static Sheet AddNonRectangularPolygonSheet(Order order, int multiplicity, Point[] contour)
        {
            CheckOrder(order);
            Pt[] points = ToContour(contour?.Select(p => new Element { x = p.x, y = p.y }).ToArray());
            Sheet sheet = new Sheet(order, multiplicity) { Contour = points };
            order.Sheets.Add(sheet);
            return sheet;
        }

        public static void SetSheetGaps(global::CNS.Sheet sheet, double left, double bottom, double right, double top)
        {
            CheckSheet(sheet).SetGaps(left, bottom, right, top, 0);
        }

        /// <summary>Side gaps as for a rectangular sheet, plus the gap kept from the contour.</summary>
        public static void SetNonRectangularSheetGaps(global::CNS.Sheet sheet, double left, double bottom, double right, double top, double contour)
        {
            CheckSheet(sheet).SetGaps(left, bottom, right, top, contour);
        }

        public static void SetSheetUserString(global::CNS.Sheet sheet, string userString)
        {
            CheckSheet(sheet).UserString = userString ?? string.Empty;
        }

        public static string GetSheetUserString(global::CNS.Sheet sheet)
        {
            return CheckSheet(sheet).UserString;
        }

        /// <summary>Sheets with a lower priority number are filled first.</summary>
        public static void SetSheetPriority(global::CNS.Sheet sheet, int priority)
        {
            CheckSheet(sheet).Priority = priority;
        }

        public static void SetDefectGap(global::CNS.Sheet sheet, double gap)
        {
            CheckSheet(sheet).DefectGap = Math.Max(0, gap);
        }

        /// <summary>No part may be placed over the defect (taken by its bounds).</summary>
        public static void AddDefectToSheet(global::CNS.Sheet sheet, Element[] contour)
        {
            CheckSheet(sheet).Defects.Add(Box.Of(ToContour(contour)));
        }

        /// <summary>
        /// Marks an area of the sheet with a quality; parts that need a better quality (a lower
        /// number) stay off it.
        /// </summary>
        public static void AddLeatherQualityZoneInSheet(global::CNS.Sheet sheet, int quality, Element[] zone)
        {
            CheckSheet(sheet).QualityZones.Add(Tuple.Create(quality, Box.Of(ToContour(zone))));
        }

        #endregion

        #region Computation

        /// <summary>
        /// Starts placing the order's parts on a worker. It ends by itself once done or after the
        /// given number of seconds, whichever comes first.
        /// </summary>
        public static Computation LaunchLocalComputation(Order order, double seconds)
        {
            CheckOrder(order);
            Placement placement = new Placement(order);
            Computation computation = new Computation();
            CancellationToken token = computation.Cancellation.Token;
            DateTime deadline = DateTime.UtcNow + TimeSpan.FromSeconds(seconds > 0 ? Math.Min(seconds, 86400) : 1);

            computation.Worker = Task.Factory.StartNew(() =>
            {
                try
                {
                    Solution best = placement.Run(token, deadline,
                        intermediate => computation.Results.Add(Tuple.Create(Status.IntermediateResult, intermediate, (Exception)null)));
                    computation.Results.Add(token.IsCancellationRequested
                        ? Tuple.Create(Status.Canceled, (Solution)null, (Exception)null)
                        : Tuple.Create(Status.Ok, best, (Exception)null));
                }
                catch (Exception e)
                {
                    computation.Results.Add(Tuple.Create(Status.Canceled, (Solution)null, e));
                }
                finally
                {
                    computation.Results.CompleteAdding();
                }
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);

            return computation;
        }

        /// <summary>
        /// Waits for the next solution: IntermediateResult while the computation goes on, then its
        /// last status (Ok with the final solution, or Canceled), which later calls repeat.
        /// </summary>
        public static Status WaitNextSolution(Computation computation)
        {
            CheckComputation(computation);
            if (computation.Final.HasValue)
            {
                return computation.Final.Value;
            }

            return Take(computation, computation.Results.Take());
        }

        /// <summary>Waits until the computation has ended and returns its last status.</summary>
        public static Status WaitComputationTermination(Computation computation)
        {
            CheckComputation(computation);
            foreach (Tuple<Status, Solution, Exception> result in computation.Results.GetConsumingEnumerable())
            {
                Take(computation, result);
            }

            return computation.Final ?? Status.Canceled;
        }

        /// <summary>The solution last returned by a wait, or null if there was none.</summary>
        public static Solution GetSolution(Computation computation)
        {
            return CheckComputation(computation).Current;
        }

        public static void CancelComputation(Computation computation)
        {
            computation?.Cancellation.Cancel();
        }

        private static Status Take(Computation computation, Tuple<Status, Solution, Exception> result)
        {
            if (result.Item3 != null)
            {
                computation.Final = Status.Canceled;
                throw new InvalidOperationException("The nesting computation failed.", result.Item3);
            }

            if (result.Item2 != null)
            {
                computation.Current = result.Item2;
            }

            if (result.Item1 != Status.IntermediateResult)
            {
                computation.Final = result.Item1;
            }

            return result.Item1;
        }

        #endregion

        #region Solutions

        public static int GetNumberOfNestings(Solution solution)
        {
            return CheckSolution(solution).Nestings.Count;
        }

        public static Nesting GetNesting(Solution solution, int index)
        {
            return CheckSolution(solution).Nestings[index];
        }

        public static Sheet GetSheet(Nesting nesting)
        {
            return CheckNesting(nesting).Sheet;
        }

        public static int GetMultiplicity(Nesting nesting)
        {
            return CheckNesting(nesting).Multiplicity;
        }

        public static int GetNumberOfNestedParts(Nesting nesting)
        {
            return CheckNesting(nesting).Parts.Count;
        }

        /// <summary>
        /// The placed part, the position of its origin, whether it is flipped (mirrored in y before
        /// the rotation) and its rotation in degrees.
        /// </summary>
        public static void GetNestedPart(Nesting nesting, int index, ref Part part, ref double x, ref double y, ref bool hFlip, ref double angle)
        {
            Placed placed = CheckNesting(nesting).Parts[index];
            part = placed.Part;
            x = placed.X;
            y = placed.Y;
            hFlip = false;
            angle = placed.Angle;
        }

        #endregion

        #region Checks

        private static Order CheckOrder(Order order)
        {
            if (order == null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            if (order.Deleted)
            {
                throw new InvalidOperationException("The launching order was deleted.");
            }

            return order;
        }

        private static Part CheckPart(Part part)
        {
            if (part?.Order == null)
            {
                throw new ArgumentException("Not a part of a launching order.", nameof(part));
            }

            return part;
        }

        private static global::CNS.Sheet CheckSheet(global::CNS.Sheet sheet)
        {
            if (sheet == null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }

            return sheet;
        }

        private static Computation CheckComputation(Computation computation)
        {
            if (computation == null)
            {
                throw new ArgumentNullException(nameof(computation));
            }

            return computation;
        }

        private static Solution CheckSolution(Solution solution)
        {
            if (solution == null)
            {
                throw new ArgumentNullException(nameof(solution));
            }

            return solution;
        }

        private static Nesting CheckNesting(Nesting nesting)
        {
            if (nesting == null)
            {
                throw new ArgumentNullException(nameof(nesting));
            }

            return nesting;
        }

        /// <summary>A closed polygon of at least three points; a repeated last point is dropped.</summary>
        private static Pt[] ToContour(Element[] elements)
        {
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }

            List<Pt> points = elements.Select(e => new Pt(e.x, e.y)).ToList();
            if (points.Count > 1 && points[0].Equals(points[points.Count - 1]))
            {
                points.RemoveAt(points.Count - 1);
            }

            if (points.Count < 3)
            {
                throw new ArgumentException("A contour needs at least three points.", nameof(elements));
            }

            return points.ToArray();
        }

        #endregion
    }
}
