/*
 * Declares what an editor exposes beyond its inherited project, resource-lifetime and
 * geometry-cache interfaces. It gives read access to the pattern dictionary, spatial grid, hit
 * tester and info tip view, and it registers and removes actions and features. It also covers
 * group and pattern replacement with undo data. The interface holds no state; implementers own all
 * of it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using System.Collections;

namespace Quaneren.Presentation.Project
{
    /// <summary>
    /// This Interface is used by FeatureViewModelBase in order to interact with an editor
    /// </summary>
    public interface IEditor : IProjectEditor, IProjectBasedEditor, IResourceLifetimeManager, IGeometryCacheSource
    {
        #region Properties

        Size CentermarkSize { get; }
        PatternVisualDictionary Patterns { get; }
        SpatialGrid<Pattern> SpatialGrid { get; }
        PatternHitTester HitTester { get; }
        PatternInfoTipView PatternInfoTipView { get; }

        #endregion

        #region Methods

        VisualDependencyContainer GetVisualDependencyContainer();

        void AddActions(params Action[] actions);
        void RemoveActions(params Action[] actions);
        void RemoveAllActions();

        void AddFeatures(params Feature[] features);
        void RemoveFeatures(params Feature[] features);
        void RemoveAllFeatures();

        event EventHandler VirtuallySelectedCleared;

        /// <summary>
        /// This is the raising side of VirtuallySelectedCleared; UnselectAllPatterns calls it after
        /// clearing every virtual selection flag and re-rendering the canvas.
        /// </summary>
        void OnVirtuallySelectedCleared();

        void ReplaceGroups(ReadOnlyCollection<Group> oldGroups, ReadOnlyCollection<Group> newGroups, OperationReport report);

        string GetPatternsUndoHeader(string header, IEnumerable<Pattern> patterns);

        void ReplacePatternsWithDiversity(ReplacePatternsData data);

        void UndoReplacePatternsWithDiversity(ReplacePatternsData data);

        #endregion
    }
}
