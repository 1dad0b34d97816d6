/*
 * Keeps UI elements on a canvas pinned to model positions: each registered element maps to a
 * Point2d, and placing it converts that point to view coordinates through CanvasManager and sets
 * Canvas.Left and Canvas.Top, shifted by the element's alignment. AddSticky only registers, so the
 * element stays put until TranslateSticky, TranslateStickies or MoveSticky places it. The placing
 * methods ignore elements that were never added.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.VisualModel
{
    public class StickyElementManager
    {
        private readonly CanvasManager _canvasManager;
        private readonly Dictionary<UIElement, Point2d> _stickyElements = new Dictionary<UIElement, Point2d>();

        public StickyElementManager(CanvasManager canvasManager)
        {
            if (canvasManager == null)
            {
                throw new NullReferenceException("A required dependency was null.");
            }

            _canvasManager = canvasManager;
        }

        public void AddSticky(UIElement element, Point2d position)
        {
            // Each element can be registered once; a second AddSticky throws, and MoveSticky is
            // the way to change its point.
            if (_stickyElements.ContainsKey(element))
            {
                throw new InvalidOperationException("Element already added.");
            }

            _stickyElements.Add(element, position);
        }

        public void RemoveSticky(UIElement element)
        {
            // Removing an element that is not registered does nothing, and the element itself
            // stays on the canvas where it was.
            _stickyElements.Remove(element);
        }

        /// <summary>
        /// Alignment says which side of the point the element lies on: Left puts its right edge at
        /// x, Center its middle, Right and Stretch its left edge; with ActualWidth 40 and x 100,
        /// Left gives 60 and Center 80. ActualWidth is used once above 0.01, otherwise the declared
        /// Width.
        /// </summary>
        private static double AlignHorizontally(FrameworkElement element, double x)
        {
            switch (element.HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    return (Math.Abs(element.ActualWidth) > 0.01 ? x - element.ActualWidth : x - element.Width);
                case HorizontalAlignment.Center:
                    return (Math.Abs(element.ActualWidth) > 0.01 ? x - element.ActualWidth / 2 : x - element.Width / 2);
                case HorizontalAlignment.Stretch:
                case HorizontalAlignment.Right:
                    return x;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Bottom puts the element's bottom edge at y, Center its middle, Top and Stretch its top
        /// edge; with ActualHeight 20 and y 50, Bottom gives 30 and Center 40.
        /// </summary>
        private static double AlignVertically(FrameworkElement element, double y)
        {
            switch (element.VerticalAlignment)
            {
                case VerticalAlignment.Center:
                    return (Math.Abs(element.ActualHeight) > 0.01 ? y - element.ActualHeight / 2 : y - element.Height / 2);
                case VerticalAlignment.Bottom:
                    return (Math.Abs(element.ActualHeight) > 0.01 ? y - element.ActualHeight : y - element.Height);
                case VerticalAlignment.Stretch:
                case VerticalAlignment.Top:
                    return y;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void TranslateSticky(UIElement element, Point2d point)
        {
            Point location = this._canvasManager.GetViewPosition(point);
            FrameworkElement frameworkElement = element as FrameworkElement;

            if (frameworkElement != null)
            {
                Canvas.SetLeft(element, AlignHorizontally(frameworkElement, location.X));
                Canvas.SetTop(element, AlignVertically(frameworkElement, location.Y));
            }
            else
            {
                // Elements without alignment data get their top-left corner on the point.
                Canvas.SetLeft(element, location.X);
                Canvas.SetTop(element, location.Y);
            }
        }

        public void TranslateSticky(UIElement element)
        {
            if (!_stickyElements.ContainsKey(element))
            {
                return;
            }

            TranslateSticky(element, _stickyElements[element]);
        }

        /// <summary>
        /// Re-places every registered element from its stored model point, so all of them follow
        /// the current CanvasManager mapping.
        /// </summary>
        public void TranslateStickies()
        {
            foreach (var keyValuePair in _stickyElements)
            {
                TranslateSticky(keyValuePair.Key, keyValuePair.Value);
            }
        }

        public void MoveSticky(UIElement element, Point2d point)
        {
            if (!_stickyElements.ContainsKey(element))
            {
                return;
            }

            // The stored point is replaced before placing, so later TranslateStickies calls keep
            // the element at its new position.
            _stickyElements[element] = point;
            TranslateSticky(element, point);
        }
    }
}
