using System.Collections.Generic;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Imaging;
using System.Windows;

namespace Quaneren.PrintedGraphics.Editor.Helpers
{
    /// <summary>
    /// Contains information about a change to the image margin.
    /// </summary>
    public class MarginHelper
    {
        /// <summary>
        /// Instantiates a new <see cref="MarginHelper"/> object.
        /// </summary>
        /// <param name="previousEnabled">Whether the margin was previously enabled.</param>
        /// <param name="previousStart">The first location, in canvas coordinates, of the margin before changing.</param>
        /// <param name="previousEnd">The second location, in canvas coordinates, of the margin before changing.</param>
        /// <param name="previousDescriptions">The previous render descriptions for the margin.</param>
        /// <param name="start">The first location, in canvas coordinates, of the margin after changing.</param>
        /// <param name="end">The second location, in canvas coordinates, of the margin after changing.</param>
        /// <param name="removedElements">The elements removed as a result of the margin change.</param>
        /// <param name="addedElements">The elements added as a result of the margin change.</param>
        public MarginHelper(bool previousEnabled, Point previousStart, Point previousEnd, IReadOnlyCollection<RenderDescription> previousDescriptions, Point start, Point end, IEnumerable<Element> removedElements, IEnumerable<Element> addedElements)
        {
            // The previous enabled flag, points and descriptions are kept separately from the new
            // ones so that undo can restore the earlier margin exactly, including whether a margin
            // existed at all.
            PreviousEnabled = previousEnabled;
            PreviousStart = previousStart;
            PreviousEnd = previousEnd;
            // The previous descriptions are kept as given. CurrentDescriptions has no constructor
            // argument and stays null until it is set after this object is built, so readers must
            // handle a null value.
            PreviousDescriptions = previousDescriptions;
            Start = start;
            End = end;
            // Both element sequences are stored as passed. If a deferred LINQ query is passed, it
            // is re-run on every enumeration, so its result can change between undo and redo
            // unless the caller materializes it first.
            RemovedElements = removedElements;
            AddedElements = addedElements;
        }

        /// <summary>
        /// Gets whether the margin was previously enabled.
        /// </summary>
        public bool PreviousEnabled { get; }

        /// <summary>
        /// Gets the first location, in canvas coordinates, of the margin before changing.
        /// </summary>
        public Point PreviousStart { get; }

        /// <summary>
        /// Gets the second location, in canvas coordinates, of the margin before changing.
        /// </summary>
        public Point PreviousEnd { get; }

        /// <summary>
        /// Gets the previous render descriptions of the margin.
        /// </summary>
        public IReadOnlyCollection<RenderDescription> PreviousDescriptions { get; }

        /// <summary>
        /// Gets the current render descriptions of the margin.
        /// </summary>
        public IReadOnlyCollection<RenderDescription> CurrentDescriptions { get; set; }

        /// <summary>
        /// Gets the first location, in canvas coordinates, of the margin after changing.
        /// </summary>
        public Point Start { get; }

        /// <summary>
        /// Gets the second location, in canvas coordinates, of the margin after changing.
        /// </summary>
        public Point End { get; }

        /// <summary>
        /// Gets the elements removed as a result of the margin change.
        /// </summary>
        public IEnumerable<Element> RemovedElements { get; }

        /// <summary>
        /// Gets the elements added as a result of the margin change.
        /// </summary>
        public IEnumerable<Element> AddedElements { get; }
    }
}
