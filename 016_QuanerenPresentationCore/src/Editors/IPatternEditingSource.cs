/*
 * Describes the host that an editing tool works against, and extends IToolInputSource so key
 * events can reach tool profiles. It pairs an OriginalPattern with a settable EditablePattern. It
 * exposes the tool, layer, grid, snapping and seam preset state that tools read. It also offers
 * calls to switch the active editing tool, to replace or remove patterns, and to run clipboard
 * commands. Cut, Copy and Paste each come with a matching Can query that returns bool.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using SharpDX;
using SharpDX.DXGI;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Quaneren.Presentation.Core.Editors
{
    public interface IPatternEditingSource : IToolInputSource
    {
        Window EditorWindow { get; }

        /// <summary>
        /// Gets the pattern be modified by the editor.
        /// </summary>
        Pattern OriginalPattern { get; }
        /// <summary>
        /// Gets the editable pattern. Provided to the editor containing the same information
        /// as <see cref="OriginalPattern"/> but is automatically replaced each time updated.
        /// </summary>
        Pattern EditablePattern { get; set; }
        ToolCollection ToolCollection { get; }
        ToolMap ToolMap { get; }
        /// <summary>
        /// A read-only dictionary keyed by Layer that gives one ToolReference per layer.
        /// </summary>
        ReadOnlyDictionary<Layer, ToolReference> ToolReferenceMap { get; }
        Layer ReferenceLayer { get; }

        IPresentationSettingsSource SettingsSource { get; }
        GridProperties GridProperties { get; }

        bool IsShowingGrid { get; set; }
        bool IsShowingGridLabels { get; set; }
        System.Windows.Visibility SnapLimitWarningVisibility { get; set; }

        bool IsSnappingToGrid { get; set; }
        int GridDensity { get; set; }

        SeamPresetCollection SeamPresets { get; }

        IElementExplorer ElementExplorer { get; }

        IEditingTool EditingTool { get; }
        Type EditingToolType { get; set; }
        Type LastEditingToolType { get; set; }
        /// <summary>
        /// useCurrentToolInGroup defaults to true, so callers may pass only the type and isEnabled.
        /// </summary>
        void ActivateEditingToolInGroup(Type type, bool isEnabled, bool useCurrentToolInGroup = true);
        void AssignPlottingTool(ToolReference toolReference);

        Quaneren.Core.PatternOptimizationEngine.AutoReplace PatternOptimization { get; }
        void OptimizeEntities();

        void NewPattern();

        event EventHandler PreferencesChanged;
        void RaiseAllProperties();
        void RefreshPlottingToolSelection();

        Pattern GetPattern(Guid patternId);

        bool RemovePattern(Pattern pattern);
        /// <summary>
        /// Identifies the old pattern by its Guid, unlike RemovePattern, which takes the Pattern
        /// instance and returns a bool.
        /// </summary>
        void ReplacePattern(Guid oldPatternId, Pattern newPattern, OperationReport report);

        void Cut();
        bool CanCut();
        void Copy();
        bool CanCopy();
        void Paste();
        bool CanPaste();
    }
}
