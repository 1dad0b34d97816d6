/*
 * Extends the selection along a connected chain of continuous entities when the user Ctrl-clicks a
 * second entity. Execute hit-tests under the pointer and requires exactly one selected continuous
 * entity that differs from the hit one. It then looks for a perimeter or pattern-piece path, from
 * the grouped entities, that contains both. GetLinkedVisuals walks end-to-start joints from the
 * selected entity to the clicked one and marks every visual on the way as selected. When a path
 * first needs some entities reversed, they are reversed and Execute runs again from the start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    public class SelectLinked : Executable
    {
        /// <summary>
        /// Set to null when the click hits nothing; otherwise left as it is.
        /// </summary>
        private readonly VisualInstance _visualInstance;
        /// <summary>
        /// Optional callback run at the end of Execute once the early checks pass, whether or not
        /// anything was selected.
        /// </summary>
        private readonly Action _onSelectedAction;

        public SelectLinked(IToolHost host, VisualInstance visualInstance, Action onSelectedAction = null) : base(host)
        {
            _visualInstance = visualInstance;
            _onSelectedAction = onSelectedAction;
        }

        public override void Execute(ProfileData data)
        {
            var current = Host.HitTestVisual();
            if (current == null)
            {
                _visualInstance.Visual = null;
                return;
            }
            if (!(current.Entity is ContinuousEntity hitEntity))
            {
                return;
            }
            if (Host.Visuals.Selected.Count != 1)
            {
                return;
            }
            var selected = Host.Visuals.Selected[0].Entity as ContinuousEntity;
            if (selected == null)
            {
                return;
            }
            if (hitEntity == selected)
            {
                return;
            }
            // Uses the host's cached grouping when present and otherwise computes it from the
            // editable pattern.
            var root = Host.EntityGroupResultCache ?? Host.EditingSource.EditablePattern.GetGroupedEntities();
            var visualList = new List<EntityVisual>();
            if (root.Perimeter.Contains(hitEntity) && root.Perimeter.Contains(selected))
            {
                // handle perimeters
                visualList.AddRange(GetLinkedVisuals(new List<ContinuousEntity>(root.Perimeter), selected, hitEntity));
            }
            else
            {
                // handler pattern pieces
                foreach (var path in root.PathsResult)
                {
                    if (path.Contains(hitEntity) && path.Contains(selected))
                    {
                        var entitiesToReverse = path.GetEntitiesToReverse(selected, hitEntity);
                        // entities to reverse?
                        if (entitiesToReverse.Any())
                        {
                            // Returning right after the recursive call stops the rest of this
                            // pass, including the callback, from running a second time.
                            Reverse.ReverseEntities(Host, entitiesToReverse);
                            // re-run
                            Execute(data);
                            return;
                        }

                        // Passes a copy of the path because GetLinkedVisuals removes entities from
                        // the list it walks.
                        visualList.AddRange(GetLinkedVisuals(new List<ContinuousEntity>(path), selected, hitEntity));
                    }
                }
            }

            if (visualList.Any())
            {
                foreach (var visual in visualList)
                {
                    visual.IsSelected = true;
                }
                Host.OnSelectedChanged();
            }

            _onSelectedAction?.Invoke();
        }

        /// <summary>
        /// Starts at startEntity.End and repeatedly takes the entity whose Start lies within the
        /// circle test of the current point. Example: selected A ends at p1, B runs from p1 to p2,
        /// and hit C starts at p2. The loop adds B and reaches p2, then C is appended, giving B and
        /// C. A is not added because it is already selected.
        /// </summary>
        private IEnumerable<EntityVisual> GetLinkedVisuals(List<ContinuousEntity> entityList, ContinuousEntity startEntity, ContinuousEntity endEntity)
        {
            var list = new List<EntityVisual>();
            var currentStartPoint = startEntity.End;
            var endPoint = endEntity.Start;
            // Each segment is joined at most once, so a closed loop that never reaches endPoint
            // runs out of segments and returns an empty list.
            while (!currentStartPoint.IsWithinCircle(endPoint))
            {
                var entity = entityList.Find(s => s.Start.IsWithinCircle(currentStartPoint));
                if (entity == null)
                {
                    list.Clear();
                    return list;
                }
                entityList.Remove(entity);
                list.Add(GetEntityVisual(entity));
                currentStartPoint = entity.End;
            }
            list.Add(GetEntityVisual(endEntity));
            return list;
        }

        private EntityVisual GetEntityVisual(Entity entity)
        {
            // First throws InvalidOperationException if no visual holds the entity.
            return Host.Visuals.First(v => v.Entity == entity);
        }

        /// <summary>
        /// Only ExecuteId yields a profile: a mouse-down binding with the left and right Ctrl keys
        /// as modifiers.
        /// </summary>
        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == Executable.ExecuteId)
            {
                yield return new ModifierMouseProfile(ExecuteId, MouseEvent.MouseDown, MouseButtonState.Pressed,
                    MouseButtonState.Released, new[]
                    {
                        Key.LeftCtrl, Key.RightCtrl
                    }, ModifierKeyState.One);
            }
        }
    }
}
