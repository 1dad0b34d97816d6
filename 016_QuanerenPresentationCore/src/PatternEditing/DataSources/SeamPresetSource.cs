/*
 * Packages a seam preset request: the entities, the tool host, the preset, an optional tool map
 * and the host's reference layer.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.PatternEditing.Tools.Selectors.Seam;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class SeamPresetSource
	{
		public SeamPresetSource(EntityCollection entities, IToolHost host, SeamPreset preset, ToolMap toolmap = null)
		{
			Entities = entities;
			Host = host;
			Preset = preset;
			// Read once from host.EditingSource, so host must not be null, and later layer changes
			// in the host are not seen.
			ReferenceLayer = host.EditingSource.ReferenceLayer;
			ToolMap = toolmap;
		}

		public EntityCollection Entities { get; private set; }
		public IToolHost Host { get; private set; }
		public SeamPreset Preset { get; private set; }
		public Layer ReferenceLayer { get; private set; }
		public ToolMap ToolMap { get; private set; }
	}
}
