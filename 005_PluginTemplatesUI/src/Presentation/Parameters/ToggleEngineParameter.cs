/*
 * Maps old patterns to new ones for an engine toggle by pairing the values of two dictionaries
 * that share Guid keys. It also carries the canvas, definition, read-only visuals, resource
 * generation and a Reverting flag.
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

	public class ToggleEngineParameter : Dictionary<TemplatePattern, TemplatePattern>
	{
		public ToggleEngineParameter(
			TemplateDefinition templateDefinition,
			TemplatePatternVisualDictionary visuals,
			Dictionary<Guid, TemplatePattern> oldPatterns,
			Dictionary<Guid, TemplatePattern> newPatterns,
			Canvas canvas,
			bool reverting,
			GeometryResourceGeneration resourceGeneration = GeometryResourceGeneration.New)
		{
			TemplateDefinition = templateDefinition;
			Visuals = visuals.ToReadOnly();
			Reverting = reverting;
			Canvas = canvas;

			// Equal counts alone do not guarantee matching keys: an old key that is missing from
			// newPatterns makes the indexer below throw KeyNotFoundException.
			if (oldPatterns.Count != newPatterns.Count)
			{
				throw new ArgumentException("Counts for the old and new patterns do not match.");
			}

			foreach (var item in oldPatterns)
			{
				// For old {g1: P} and new {g1: P'}, this adds P→P'.
				Add(item.Value, newPatterns[item.Key]);
			}

			ResourceGeneration = resourceGeneration;
		}

		public Canvas Canvas { get; }

		public TemplateDefinition TemplateDefinition { get; }

		public ReadOnlyDictionary<TemplatePattern, TemplatePatternVisual> Visuals { get; }

		public GeometryResourceGeneration ResourceGeneration { get; }

		public bool Reverting { get; }
	}
}
