/*
 * Event data for a drag preview: the element to show and its point, tagged with an optional group
 * name; a null element throws NullReferenceException.
 */
using System;
using System.Windows;

namespace Quaneren.Presentation.Core.DragDropFramework
{
	public class DragDropPreviewEventArgs : DragDropServiceEventArgs
	{
		private readonly FrameworkElement _child;

		private readonly Point _point;

		public DragDropPreviewEventArgs(FrameworkElement child, Point point, object groupName = null)
			: base(groupName)
		{
			if (child == null)
			{
				throw new NullReferenceException("A required dependency was null.");
			}
			_child = child;
			_point = point;
		}

		public FrameworkElement Child
		{
			get { return _child; }
		}

		public Point Point
		{
			get { return _point; }
		}
	}
}
