/*
 * Holds one group of sortable plot items together with the data a sort needs: the plot perimeter
 * results, the nest bounds and a start point. Its timeline and sorting options go to the base
 * container. Changing the sorting options, swapping the timeline or splitting into process groups
 * each builds a new FrameContainer that carries over the items, bounds and start point.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Core.Plotting.Sorting.Collections;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Plotting.Sorting
{
	[DataContract(Namespace = "http://quaneren.com/xml/plotting")]
	[Obfuscation(Exclude = true)]
	public class FrameContainer : ProcessListContainer {
		/// <summary>
		/// The starting point of the sorting.
		/// </summary>
		public Point2d StartPoint { get; }

		public List<PlotPerimeterResult> PlotableItems { get; }

		public RectangularBounds NestBounds { get; }

		public FrameContainer (Timeline contents, IEnumerable<PlotPerimeterResult> plotableItemList, RectangularBounds nestBounds, SortingOptions sortingOptions, Point2d? startingPoint = null) : base(contents, sortingOptions) {
			// Copies the sequence into a new list, so later changes to the caller's collection do
			// not reach this container.
			PlotableItems = new List<PlotPerimeterResult>(plotableItemList);
			NestBounds = nestBounds;
			// With no starting point given, sorting starts from Point2d.Zero.
			StartPoint = startingPoint ?? Point2d.Zero;
		}

		public override ProcessListContainer WithSortingOptions (SortingOptions sortingOptions) {
			if (sortingOptions == null) {
				throw new ArgumentNullException(nameof(sortingOptions));
			}
			// The cast assumes Contents still holds the Timeline this container was built with.
			return new FrameContainer((Timeline)Contents, PlotableItems, NestBounds, sortingOptions, StartPoint);
		}

		public FrameContainer WithTimeline(Timeline timeline) {
			if (timeline == null) {
				throw new ArgumentNullException(nameof(timeline));
			}
			return new FrameContainer(timeline, PlotableItems, NestBounds, SortingOptions, StartPoint);
		}

		public override IEnumerable<ProcessListContainer> GetProcessGroups<T>() {
			return base.GetProcessGroups<T>((IEnumerable<ProcessListItem> list, SortingOptions options) => {
				// The base supplies each group's items and options; each group becomes its own
				// Timeline and keeps this frame's items, bounds and start point.
				return new FrameContainer(new Timeline(list), PlotableItems, NestBounds, options, StartPoint);
			});
		}
	}
}
