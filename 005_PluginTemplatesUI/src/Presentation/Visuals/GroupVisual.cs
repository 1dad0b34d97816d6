/*
 * Treats a template group as one visual made of its insertion point and its entity visuals, so an
 * availability state can be applied to the whole group at once.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering.Elements;
using System;
using System.Collections.Generic;
using Templates.Engine.Groups;

namespace Plugin.Templates.UI.Presentation.Visuals
{
    public class GroupVisual : IAvailabilityStateVisual, IHitTestableVisual
    {
        public GroupVisual( Group group, TemplatePointVisual point, List< EntityVisual > entities )
        {
            Group = group;
            InsertionPoint = point;
            Entities = entities;
        }

        /// <summary>
        /// Sends the same state and render option to the insertion point first and then to each
        /// entity, and returns true whatever those calls report.
        /// </summary>
        public bool SetVisualState( VisualAvailabilityState state, SelectionStateRenderOption renderOption = SelectionStateRenderOption.DoNotRender )
        {
            InsertionPoint.SetVisualState( state, renderOption );
            Entities.ForEach( e => e.SetVisualState( state, renderOption ) );
            return true;
        }

        public Group Group { get; }

        public List< EntityVisual > Entities { get; }

        public TemplatePointVisual InsertionPoint { get; }

        /// <summary>
        /// Read from the insertion point only, so an entity that was set to another state on its
        /// own is not reflected here.
        /// </summary>
        public VisualAvailabilityState State => InsertionPoint.State;

        /// <summary>
        /// Stored only on the group, so setting it does not change hit testing on the insertion
        /// point or the entities.
        /// </summary>
        public bool IsHitTestable { get; set; }

        /// <summary>
        /// Reading this property throws NotSupportedException.
        /// </summary>
        public RenderDescriptions RenderDescriptions => throw new NotSupportedException();
    }
}
