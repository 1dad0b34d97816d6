/*
 * Abstract base for editor actions that have an identifier, the profiles they apply to and an
 * Execute entry point taking profile data, with a helper that moves a rendered bitmap to follow
 * the tracked input point.
 */
using System;
using System.Collections.Generic;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;

namespace Quaneren.Presentation.Project
{
	public abstract class Action : InterfaceWrapper
	{
		public abstract string Id { get; }

		public abstract IEnumerable<Profile> Profiles { get; }

		protected Action(IEditor editor) : base(editor) { }

		protected string SetupId => "#" + Id;

		public abstract void Execute(ProfileData data);

		protected void TranslateBitmapDescriptionByTrackedPoint(BitmapDescription bitmapDescription)
		{
			Vector2 trackedPoint = new Vector2((float)(InputEventManager.TrackedPoint.X * WindowScaleManager.CurrentDpiScale.DpiScaleX), (float)(InputEventManager.TrackedPoint.Y * WindowScaleManager.CurrentDpiScale.DpiScaleX));

			Vector2 center = new Vector2((float)(Canvas.ActualWidth * WindowScaleManager.CurrentDpiScale.DpiScaleX) / 2f, (float)(Canvas.ActualHeight * WindowScaleManager.CurrentDpiScale.DpiScaleY) / 2f);

			// The translation is the tracked point's offset from the canvas center, both scaled by
			// DPI; at scale 1 on an 800x600 canvas, a point at (500, 200) gives center (400, 300)
			// and a shift of (100, -100).
			bitmapDescription.Transform = Matrix3x2.Translation(trackedPoint - center);
		}
	}
}
