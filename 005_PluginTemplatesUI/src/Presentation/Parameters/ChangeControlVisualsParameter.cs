/*
 * Bundles the pattern visuals, variables, viewer and template definition that undoable actions on
 * control visuals need, so one object can be handed to such an action.
 */
namespace Plugin.Templates.UI.Presentation.Parameters
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Quaneren.Presentation.Core.Rendering;
	using System.Globalization;
	using global::Templates.Engine;
	using global::Templates.Engine.Controls;
	using global::Templates.Engine.Variables;
	using TemplateEditing;
	using Visuals;

	/// <summary>
	/// Encapsulates common parameters required by all custom actions tied(undo/redo) to an alteration
	/// in <see cref="Control"/> visuals.
	/// </summary>
	public class ChangeControlVisualsParameter
	{
		public ChangeControlVisualsParameter(
			IDictionary<TemplatePattern, TemplatePatternVisual> visuals,
			VariableCollection variables,
			Viewer viewer,
			TemplateDefinition templateDefinition)
		{
			// Wraps the caller's dictionary in a read-only view instead of copying it, so later
			// changes the caller makes to that dictionary still show through Visuals.
			Visuals = new ReadOnlyDictionary<TemplatePattern, TemplatePatternVisual>(visuals);
			Variables = variables;
			Viewer = viewer;
			TemplateDefinition = templateDefinition;
		}

		public ReadOnlyDictionary<TemplatePattern, TemplatePatternVisual> Visuals { get; }

		public VariableCollection Variables { get; }

		public Viewer Viewer { get; }

		public TemplateDefinition TemplateDefinition { get; }
	}
}
