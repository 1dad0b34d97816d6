/*
 * Packages an offset request: the entities, the tool host, an offset preset, the offset amount,
 * whether to extend and trim, an optional tool map and the host's reference layer.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim.Offsets;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class OffsetPresetSource
	{
		public OffsetPresetSource(EntityCollection entities, IToolHost host, OffsetPreset preset, double offset, bool join, ToolMap toolmap = null)
		{
			Entities = entities;
			Host = host;
			Preset = preset;
			Offset = offset;
			// The join argument is stored as ExtendTrim.
			ExtendTrim = join;
			// Read once from host.EditingSource, so host must not be null, and later changes in
			// the host are not reflected here.
			ReferenceLayer = host.EditingSource.ReferenceLayer;
			ToolMap = toolmap;
		}

		public EntityCollection Entities { get; private set; }
		public IToolHost Host { get; private set; }
		public OffsetPreset Preset { get; private set; }
		public double Offset { get; private set; }
		public bool ExtendTrim { get; private set; }
		public Layer ReferenceLayer { get; private set; }
		public ToolMap ToolMap { get; private set; }
		
	}
}
