using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Quaneren.Core;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Imaging
{
	/// <summary>
	/// The two image markers that the editor shows on its image canvas (PART_imageCanvas) and the
	/// scale factor of that canvas. Marker positions are kept in pattern coordinates, the space of
	/// the image canvas.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class ImageProperties : ObservableObject
	{
		private readonly IToolHost _host;

		private ImageMarker _markerA;
		private ImageMarker _markerB;

		private bool _isMarkersVisible;
		private double _scaleFactor = 1.0;

		public ImageProperties(IToolHost host)
		{
			_host = host;
		}

		public ImageMarker MarkerA => _markerA ?? (_markerA = new ImageMarker { Visibility = Visibility.Collapsed });

		public ImageMarker MarkerB => _markerB ?? (_markerB = new ImageMarker { Visibility = Visibility.Collapsed });

		public Point2d? MarkerAPosition { get; private set; }

		public Point2d? MarkerBPosition { get; private set; }

		public bool IsMarkersVisible
		{
			get => _isMarkersVisible;
			set
			{
				if (Set(() => IsMarkersVisible, ref _isMarkersVisible, value))
				{
					UpdateMarkerVisibility(MarkerA, MarkerAPosition);
					UpdateMarkerVisibility(MarkerB, MarkerBPosition);
				}
			}
		}

		public double ScaleFactor
		{
			get => _scaleFactor;
			set => Set(() => ScaleFactor, ref _scaleFactor, value);
		}

		public void ResetScaleFactor()
		{
			ScaleFactor = 1.0;
		}

		public void ResetMarkers()
		{
			MarkerAPosition = null;
			MarkerBPosition = null;
			MarkerA.Visibility = Visibility.Collapsed;
			MarkerB.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Places the marker under a point given in view coordinates.
		/// </summary>
		public void MoveMarker(ImageMarker marker, Point viewPoint)
		{
			var canvas = _host.ImageCanvas;
			if (canvas == null)
				return;

			if (!canvas.Children.Contains(marker))
				canvas.Children.Add(marker);

			var position = _host.CanvasManager.GetPosition(viewPoint);
			Canvas.SetLeft(marker, position.X);
			Canvas.SetTop(marker, position.Y);
		}

		/// <summary>
		/// Places the marker as MoveMarker does and keeps its position.
		/// </summary>
		public void CommitMarker(ImageMarker marker, Point viewPoint)
		{
			MoveMarker(marker, viewPoint);

			var position = _host.CanvasManager.GetPosition(viewPoint);
			if (ReferenceEquals(marker, MarkerA))
				MarkerAPosition = position;
			else if (ReferenceEquals(marker, MarkerB))
				MarkerBPosition = position;
		}

		/// <summary>
		/// Zooms the host to what the image canvas holds.
		/// </summary>
		public void Zoom()
		{
			var canvas = _host.ImageCanvas;
			if (canvas == null)
				return;

			var bounds = Rect.Empty;
			foreach (UIElement child in canvas.Children)
			{
				if (child.Visibility != Visibility.Visible)
					continue;

				var left = Canvas.GetLeft(child);
				var top = Canvas.GetTop(child);
				bounds.Union(new Rect(double.IsNaN(left) ? 0 : left, double.IsNaN(top) ? 0 : top, child.RenderSize.Width, child.RenderSize.Height));
			}

			if (bounds.IsEmpty)
				return;

			_host.ZoomTo(new RectangularBounds(new Point2d(bounds.Left, bounds.Top), new Point2d(bounds.Right, bounds.Bottom)));
		}

		private void UpdateMarkerVisibility(ImageMarker marker, Point2d? position)
		{
			marker.Visibility = _isMarkersVisible && position.HasValue ? Visibility.Visible : Visibility.Collapsed;
		}
	}
}
