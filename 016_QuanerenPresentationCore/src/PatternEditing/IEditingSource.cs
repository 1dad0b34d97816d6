/*
 * Declares what an editing session exposes. It holds the original and editable patterns, the
 * process and reference layers, the tool map and the active editing tool with its type. It also
 * offers commands to activate tools, toggle tool groups, open new-pattern or part-library views
 * and optimize. EditorView links it to an IToolHost, whose settable EditingSource property points
 * back here.
 */
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.PatternEditing.Tools;
using Quaneren.Presentation.Core.PatternEditing.Tools.Selectors.Seam;
using System;

namespace Quaneren.Presentation.Core.PatternEditing {
	public interface IEditingSource {
		ToolMap ToolMap { get; }
		Layer ProcessLayer { get; }
		Layer ReferenceLayer { get; }
		Pattern OriginalPattern { get; }
		Pattern EditablePattern { get; set; }
		EditingTool EditingTool { get; }
		Type EditingToolType { get; set; }
		void ActivateTool(Type type);
		void TryActivateProcessTool(ProcessType type, string name = null);
		void ToggleToolGroup(Type type);
		IToolHost EditorView { get; }
		IPresentationSettingsSource SettingsSource { get; }
		void ShowNewPattern();
		void ShowPartLibrary();
		void Optimize();
		SeamPresetCollection SeamPresets { get; }
	}
}
