/*
 * Declares a handle tied to an entity visual. It can be shown, hidden, and given a fill or stroke
 * that can later be restored. It carries a point, a settable size and metadata, and snap and break
 * flags.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.VisualModel {
	public interface IVisualHandle {
		void Show();

		void Show(bool isShowing);

		void Hide();

		void SetFill(Brush fill);

		void SetStroke(Brush stroke);

		void RestoreFill();

		void RestoreStroke();

		EntityVisual Visual { get; }

		/// <summary>
		/// Typed as System.Enum rather than a single enumeration.
		/// </summary>
		Enum Property { get; }

		Point2d Point { get; }

		Size Size { get; set; }

		bool CanSnap { get; }

		bool CanBreak { get; }

		object Metadata { get; set; }
	}
}
