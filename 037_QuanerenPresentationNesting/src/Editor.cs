/*
 * Declares IEditor, the contract the nest actions work against. It combines the nest editor,
 * project and resource-lifetime interfaces with nest visual dictionaries, hit testing, view and
 * focus modes, and the registration of actions and features. IPostBuildEventOperation is the
 * callback type passed to ExecuteAfterBuildEvents.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Imaging;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Actions;
using Quaneren.Presentation.Nesting.Features;
using Quaneren.Presentation.Nesting.Flaws;
using Quaneren.Presentation.Nesting.Properties;
using Quaneren.Presentation.Nesting.States;
using GalaSoft.MvvmLight.Messaging;
using SharpDX;

namespace Quaneren.Presentation.Nesting
{
    public interface IEditor : INestEditor, IProjectBasedEditor, IResourceLifetimeManager
    {
        Size CentermarkSize { get; }

        NestMaterialVisualDictionary Materials { get; }
        NestCopyVisualDictionary Copies { get; }
        NestFlawVisualDictionary Flaws { get; }

        CopyVisualDictionary CurrentCopies { get; }

        Visuals.NestedBorderGraphic NestedBorderGraphic { get; }
        Visuals.BiteLineGraphic BiteLineGraphic { get; }
        Visuals.HidePerimeterGraphic HidePerimeterGraphic { get; }

        NestSpatialGridDictionary SpatialGrids { get; }

        CopyHitTester HitTester { get; }
        CopyInfoTipView CopyInfoTipView { get; }
        
        DragDropEventManager DragDropEventManager { get; }
        
        INestImageProvider NestImageProvider { get; }

        /// <summary>
        /// Read-only here; its values pair focused or unfocused with nestle.
        /// </summary>
        NestEditorFocusMode FocusMode { get; }

        /// <summary>
        /// This mode is settable; ZoomIn and ZoomOut scroll instead of zooming in Scrollable mode,
        /// and the ruler actions do nothing there.
        /// </summary>
        NestEditorViewMode ViewMode { get; set; }

        VisualBuildingDependencies GetVisualBuildingDependencies();
        /// <summary>
        /// Returns a list of obstructions for the given nest built from the copies passed in.
        /// </summary>
        List<Obstruction> GetNestingObstructions(Nest currentNest, IEnumerable<Copy> obstructingCopies);

        void ExecuteAfterBuildEvents(IPostBuildEventOperation operation);

        /// <summary>
        /// Actions and features are added and removed as params arrays, so several can be passed in
        /// one call.
        /// </summary>
        void AddActions(params Action[] actions);
        void RemoveActions(params Action[] actions);
        void RemoveAllActions();
        void AddFeatures(params Feature[] features);
        void RemoveFeatures(params Feature[] features);
        void RemoveAllFeatures();

        /// <summary>
        /// UnselectAllCopies calls OnVirtuallySelectedCleared after clearing virtual flags and
        /// rendering; VirtuallySelectedCleared is the matching event for listeners.
        /// </summary>
        event System.EventHandler VirtuallySelectedCleared;
        void OnVirtuallySelectedCleared();
    }

    public interface IPostBuildEventOperation
    {
        void RunPostOperation();
    }
}
