using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Provides properties, methods, and events for a derived class defining a point that when interacted with performs an operation on its parent.
	/// </summary>
	public interface IInteractivePoint
	{
		#region Properties
		/// <summary>
		/// Gets the <see cref="EntityVisualBuilder" /> that created this <see cref="IInteractivePoint" />.
		/// </summary>
		EntityVisualBuilder ParentVisual { get; }

		/// <summary>
		/// Gets the property used to identify the interactive point. The property does not have to be unique.
		/// </summary>
		Enum Property { get; }

		/// <summary>
		/// Gets the geometry that defines the position of this <see cref="IInteractivePoint" />.
		/// </summary>
		Point2d Position { get; }

		/// <summary>
		/// Gets the t value on the parent entity where this point would lie.
		/// </summary>
		double PositionTValue { get; }

		/// <summary>
		/// Gets a value determining whether the t value has a valid value.
		/// </summary>
		bool HasPositionTValue { get; }

		/// <summary>
		/// Gets the priority of this point, used by a <see cref="SnapController" /> to select the most
		/// relevant interactions.
		/// </summary>
		int Priority { get; }

		/// <summary>
		/// Gets the index of this point to show to the user.
		/// </summary>
		int PointIndex { get;}

		/// <summary>
		/// Gets the point label to display to the user for this <see cref="IInteractivePoint" />
		/// </summary>
		string PointLabel { get; }

		/// <summary>
		/// Gets a value determining whether this <see cref="IInteractivePoint" /> can participate in a
		/// <see cref="SnapController" />'s hit testing.
		/// </summary>
		bool CanSnap { get; }

		/// <summary>
		/// Gets the cursor to use for this <see cref="IInteractivePoint" />.
		/// </summary>
		Cursor Cursor { get; }

		/// <summary>
		/// Gets the <see cref="RenderDescription" />s to use when <see cref="IsVisible" /> is <c>true</c>.
		/// </summary>
		IEnumerable<RenderDescription> RenderDescriptions { get; }

		/// <summary>
		/// Gets the <see cref="RenderDescription" />s that can detect a user's mouse cursor hover as defined by <see cref="IsVisible" />.
		/// </summary>
		IEnumerable<RenderDescription> HoverDetectableRenderDescriptions { get; }

		/// <summary>
		/// Controls whether RenderDescriptions are drawn. Hover detection also follows this value.
		/// </summary>
		bool IsVisible { get; set; }

		/// <summary>
		/// Offset applied in view space rather than pattern space, so it does not change with zoom.
		/// </summary>
		Vector2 ViewSpaceDisplacement { get; }
		#endregion
	}
}
