/*
 * Breaks each selected poly or rectangle entity into pieces at the corners where the outline turns
 * by at least 30 degrees, and is bound to Ctrl+B. Break takes a fixed snapshot of the qualifying
 * selected visuals. Inside one undo recording, it hands each of them to the pattern manager, with
 * MakeEntityCollection building the pieces and AddCollectionToHost swapping them in. MakeEntities
 * measures the angle between each pair of consecutive segments and passes the collected indexes to
 * the entity's Split. If no corner qualifies, or the split reports no result, the collection is
 * empty and the original stays in place.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Input;

    using Quaneren.Core.Entities;
    using Quaneren.Core.Geometry;
    using Quaneren.Core.Mathematics;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
    using Quaneren.Presentation.Core.PatternEditing.DataSources;
    using Quaneren.Presentation.Core.VisualModel;

    /// <summary>
    ///     A behavior for breaking up poly patterns into straight line pieces with the CTRL+B
    ///     hotkey.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class BreakPoly : Behavior
    {
        #region Constructor(s)

        public BreakPoly(IToolHost host)
            : base(host)
        {
        }

        #endregion

        #region Implementation of IInputController

        public override IEnumerable<string> ActionIds
        {
            get { yield return BreakId; }
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == BreakId)
            {
                // Fires when B goes down with either Ctrl key as the modifier.
                yield return new ModifierKeyProfile(BreakId, Key.B, KeyState.Down, false, new []{Key.LeftCtrl, Key.RightCtrl}, ModifierKeyState.One);
            }
        }
        
        /// <summary>
        /// Rectangles count as polys here because GetAsPolyEntity can convert them, and all other
        /// entity types are left out of a break.
        /// </summary>
        private static bool IsPoly(EntityVisual visual)
        {
            return visual.Entity is PolyEntity || visual.Entity is RectangleEntity;
        }

        /// <summary>
        /// A poly is returned as the same instance and a rectangle through AsPoly. Any other
        /// continuous entity is flattened with a 0.001 tolerance into a new PolyEntity that keeps
        /// its layers, seam and dynamic entities. Anything else throws.
        /// </summary>
        private static PolyEntity GetAsPolyEntity(Entity entity)
        {
            var asPoly = entity as PolyEntity;
            
            if (asPoly != null)
            {
                return asPoly;
            }

            var asRectangle = entity as RectangleEntity;

            if (asRectangle != null)
            {
                return asRectangle.AsPoly;
            }

            var asOther = entity as ContinuousEntity;

            if (asOther == null)
            {
                throw new InvalidOperationException("Type not supported. Entity must be continuous.");
            }

            return new PolyEntity(
                asOther.Layer, 
                asOther.SecondaryLayers,
                asOther.GetPoly(new PositiveDouble(0.001)),
                asOther.Seam,
                asOther.DynamicEntities);
        }

        private static IEnumerable<Entity> MakeEntities(object state)
        {
            var fromEntity = GetAsPolyEntity(((VisualSource)state).Visual.Entity);

            Line2d[] segmentsSource = fromEntity.Geometry.Segments.ToArray();
            List<int> indexesToBreakAt = new List<int>();

            // Compares segment i with segment i + 1, so a poly with fewer than two segments never
            // enters the loop and yields nothing.
            for (int i = 0; i < segmentsSource.Length - 1; i++)
            {
                Line2d segmentA = segmentsSource[i];
                Line2d segmentB = segmentsSource[i + 1];
                Point2d vecA = segmentA.V, vecB = segmentB.V;
                // This is the cosine of the turning angle between the two direction vectors: for A
                // = (1, 0) and B = (0, 1) it is 0, so theta = pi / 2. A zero-length vector gives
                // NaN, and because NaN compares false, no break is recorded there.
                var cosTicketA = vecA.Dot(vecB) / (vecA.Abs() * vecB.Abs());
                var thetaA = Math.Acos(cosTicketA);

                // Both sides are rounded to six places, so pi / 6 becomes 0.523599. With A = (1,
                // 0) and B = (1, 0.1), theta is about 0.0997 and there is no break, while the
                // right angle above (1.570796) does break.
                thetaA = Math.Round(thetaA, 6);
                var comp = Math.Round(Math.PI / 6.0, 6);

                if (thetaA >= comp)
                {
                    // The recorded index is that of the second segment in the pair.
                    indexesToBreakAt.Add(i + 1);
                }
            }

            if (indexesToBreakAt.Count == 0)
                yield break;

            var result = fromEntity.Split(indexesToBreakAt.ToArray());

            if (result.Type == EntitySplitResult.SplitType.None)
            {
                yield break;
            }

            // The typed foreach casts each split piece to ContinuousEntity.
            foreach (ContinuousEntity entity in result.Result)
            {
                yield return entity;
            }
        }

        private static EntityCollection MakeEntityCollection(object state)
        {
            return new EntityCollection(MakeEntities(state));
        }

        private void AddCollectionToHost(object state, EntityCollection entities)
        {
            // An empty collection means nothing was broken, so the original entity and its visual
            // stay untouched.
            if (entities.Count == 0)
            {
                return;
            }

            var source = (VisualSource)state;

            // Remove visual
            this.Host.PatternManager.Remove(source.Visual.Entity, null);
            this.Host.RemoveVisual(source.Visual);

            // Readd broken entities
            foreach (Entity entity in entities)
            {
                this.Host.AddVisual(entity, true, true);
            }
        }

        private void Break(ProfileData data)
        {
            // Get sources
            var sources = this.Host.Visuals.SelectedInteractable.Where(IsPoly).Select(v => new VisualSource(v)).ToArray();

            // Record undo
            this.Host.UndoRedo.Record();

            // Break each poly
            foreach (VisualSource source in sources)
            {
                this.Host.PatternManager.Add(source, MakeEntityCollection, this.AddCollectionToHost);
            }

            // Stop undo
            this.Host.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.BreakUndoHeader);

            // Reselect
            this.Host.Dispatcher.BeginInvoke(new Action(this.Host.OnSelectedChanged));
        }

        public override Action<ProfileData> GetAction(string id)
        {
            if (id == BreakId)
            {
                return this.Break;
            }

            return null;
        }

        #endregion

        #region Implementation of IProfileCollection

        public override IEnumerable<Profile> GetProfiles()
        {
            return this.GetProfiles(BreakId);
        }

        #endregion

        #region Fields

        public static readonly String BreakId = "Break";

        #endregion
    }
}
