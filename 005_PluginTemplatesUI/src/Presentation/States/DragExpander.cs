/*
 * Immutable state for dragging an expander. It keeps the expander, its render descriptions, its
 * bounds, the fraction it started with and the current fraction. Each drag step creates a new
 * instance through With, which carries the original fraction forward. On commit, the expander is
 * rebuilt with the current Fraction.
 */
namespace Plugin.Templates.UI.Presentation.States
{
	using System;
	using Quaneren.Presentation.Core.Editors;
	using Quaneren.Presentation.Core.Rendering.Elements;
	using System.Globalization;
	using SharpDX;
	using global::Templates.Engine.Controls.Expanders;

	public sealed class DragExpander : State
	{
		public DragExpander(Expander expander, RenderDescriptions descriptions, RectangleF bounds)
		{
			Expander              = expander ?? throw new ArgumentNullException(nameof(expander));
			RenderDescriptions    = descriptions ?? throw new ArgumentNullException(nameof(descriptions));
			// Both fractions start at the expander's FractionOfPattern, so a drag with no movement
			// commits the unchanged value.
			OriginalFraction      = expander.FractionOfPattern;
			Fraction              = OriginalFraction;
			Bounds                = bounds;
		}

		private DragExpander(Expander expander, RectangleF bounds, RenderDescriptions descriptions, float originalFraction, float newFraction)
		{
			Expander              = expander ?? throw new ArgumentNullException(nameof(expander));
			RenderDescriptions    = descriptions ?? throw new ArgumentNullException(nameof(descriptions));
			OriginalFraction      = originalFraction;
			Fraction              = newFraction;
			Bounds                = bounds;
		}

		public RenderDescriptions RenderDescriptions { get; }

		public float OriginalFraction { get; }

		public float Fraction { get; }

		public RectangleF Bounds { get; }

		public Expander Expander { get; }

		public DragExpander With(float fraction, RenderDescriptions descriptions)
		{
			return new DragExpander(Expander, Bounds, descriptions, OriginalFraction, fraction);
		}
	}
}
