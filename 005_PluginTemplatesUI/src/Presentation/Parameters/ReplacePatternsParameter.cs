/*
 * Maps each old template pattern to the pattern that replaces it, and carries the canvas, template
 * definition, read-only visuals and geometry resource generation that a pattern replacement needs.
 * One constructor fills the map from an existing old-to-new dictionary, and the other pairs two
 * lists by position.
 */
namespace Plugin.Templates.UI.Presentation.Parameters
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Quaneren.Presentation.Core.Rendering;
	using System.Globalization;
	using global::Templates.Engine;
	using TemplateEditing;
	using Visuals;

	/// <summary>
	/// The instance itself is the old-to-new mapping: keys are the patterns being replaced and
	/// values are their replacements.
	/// </summary>
	public class ReplacePatternsParameter : Dictionary<TemplatePattern, TemplatePattern>
	{
		private readonly Canvas _canvas;
		private readonly TemplateDefinition _templateDefinition;
		private readonly ReadOnlyDictionary<TemplatePattern, TemplatePatternVisual> _visuals;
		private readonly GeometryResourceGeneration _resourceGeneration;

		public ReplacePatternsParameter(
			TemplateDefinition templateDefinition,
			TemplatePatternVisualDictionary visuals,
			Dictionary<TemplatePattern, TemplatePattern> patterns, 
			Canvas canvas,
			GeometryResourceGeneration resourceGeneration = GeometryResourceGeneration.New)
		{
			_templateDefinition = templateDefinition;
			_visuals = visuals.ToReadOnly();
			_canvas = canvas;

			foreach (var item in patterns)
			{
				// Entries are copied one by one, so this map does not follow later changes to the
				// caller's dictionary.
				Add(item.Key, item.Value);
			}

			_resourceGeneration = resourceGeneration;
		}

		public ReplacePatternsParameter(
			TemplateDefinition templateDefinition,
			TemplatePatternVisualDictionary visuals,
			ReadOnlyCollection<TemplatePattern> oldPatterns,
			ReadOnlyCollection<TemplatePattern> newPatterns,
			Canvas canvas,
			GeometryResourceGeneration resourceGeneration = GeometryResourceGeneration.New)
		{
			_templateDefinition = templateDefinition;
			_visuals = visuals.ToReadOnly();
			_canvas = canvas;

			// Pairs are built by index, so the lists must be the same length. For example, old [A,
			// B] and new [A2, B2] give A→A2 and B→B2. A pattern repeated in oldPatterns makes Add
			// throw.
			if (oldPatterns.Count != newPatterns.Count)
			{
				throw new ArgumentException("Counts for the old and new patterns do not match.");
			}

			for (int i = 0; i < oldPatterns.Count; ++i)
			{
				Add(oldPatterns[i], newPatterns[i]);
			}

			_resourceGeneration = resourceGeneration;
		}

		public Canvas Canvas => _canvas;

		public TemplateDefinition TemplateDefinition => _templateDefinition;

		public ReadOnlyDictionary<TemplatePattern, TemplatePatternVisual> Visuals => _visuals;

		public GeometryResourceGeneration ResourceGeneration => _resourceGeneration;
	}
}
