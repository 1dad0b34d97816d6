/*
 * Base for the template editor's selectors, binding the generic VisualSelector to ToolState and to
 * an editor. It exposes the editor's currently selected pattern visual and sends every render
 * request to the editor's canvas.
 */
using System;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Selectors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Tools;
using SharpDX;
using Templates.Engine;

namespace Plugin.Templates.UI.Presentation.Visuals.Selectors
{
	public abstract class Selector<TKey, TValue> : VisualSelector<ToolState, TKey, TValue> where TValue : IAvailabilityStateVisual
	{
		protected Selector(Plugin.Templates.UI.TemplateEditing.IEditor editor, Func<TKey, ToolState, bool> visualValidationFunc) : base(visualValidationFunc)
		{
			Editor = editor;
		}

		protected Plugin.Templates.UI.TemplateEditing.IEditor Editor { get; }
		/// <summary>
		/// Re-evaluated on each access, so it follows the editor's current selection rather than a
		/// captured value.
		/// </summary>
		protected TemplatePatternVisual SelectedPattern => Editor.Patterns[Editor.SelectedPattern];

		/// <summary>
		/// Sealed so that all derived selectors redraw through the same canvas.
		/// </summary>
		protected sealed override void Render()
		{
			Editor.Canvas.Render();
		}
	}
}
