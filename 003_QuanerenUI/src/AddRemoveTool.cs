/*
 * Handles right-click editing of polyline-style entities. Among the selected PolyEntity objects
 * under the click, it finds the nearest vertex handle or the nearest segment, then either removes
 * that vertex or inserts the click point into that segment. The change is made on a clone and
 * applied through a ReplaceEntityTask, which is recorded in the document. Any other button, or a
 * right-click that matches nothing, falls through to EntityTool's default handling.
 */
using Quaneren.Mathematics;
using Quaneren.Core;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Quaneren.UI
{
    public class AddRemoveTool : EntityTool
    {
        public AddRemoveTool(IToolHost host)
            : base(host)
        {
        }

        public override string Name
        {
            get { return "Add Remove"; }
        }

        public override void MouseDown(MouseButtons button)
        {
            if (button == MouseButtons.Right)
            {
                // These hold the best candidate so far across all hit entities. Handle distances
                // and segment distances compete in the same running minimum, and polypoint -1
                // marks a handle candidate rather than a segment.
                double distance = double.MaxValue; 
                PolyEntity edited = null;
                Handle handle = null;
                int polypoint = -1;
                // find entity
                foreach (Entity entity in this.HitTest(DownPoint))
                {
                    // Unselected entities are skipped, so a polyline must be selected before its
                    // points can be added or removed.
                    if (!entity.IsSelected) continue;
                    if (entity is PolyEntity)
                    {
                        PolyEntity poly = entity as PolyEntity;
                        // When a handle lies within SnapDistance of the click, this entity can
                        // only offer a vertex removal, and its segments are not checked.
                        Handle h = entity.BestHandleHitTest(DownPoint, SnapDistance);
                        double dist;
                        if (h != null)
                        {
                            dist = h.Location.DistanceTo(DownPoint);
                            if (dist < distance)
                            {
                                distance = dist;
                                handle = h;
                                edited = poly;
                                polypoint = -1;
                            }
                        }
                        else
                        {
                            int segment = poly.Poly.ClosestSegment(DownPoint);
                            // Only segment indices 0 through Count-2 are accepted, so a four-point
                            // poly allows 0, 1 and 2. A negative result means no segment was
                            // found.
                            if (segment < 0 || segment >= poly.Poly.Count - 1) continue;
                            dist = poly.Poly.GetSegment(segment).DistanceTo(DownPoint);
                            if (dist < distance)
                            {
                                distance = dist;
                                handle = null;
                                edited = poly;
                                polypoint = segment;
                            }
                        }
                    }
                }

                // make change
                if (edited != null)
                {
                    PolyEntity newEntity = null;
                    if (polypoint >= 0)
                    {
                        newEntity = edited.Clone() as PolyEntity;
                        // Index segment+1 places the click point right after the segment's
                        // starting point; for example, segment 1 puts it at index 2.
                        newEntity.Poly.Insert(polypoint + 1, DownPoint);
                    }
                    else if (handle != null)
                    {
                        newEntity = edited.Clone() as PolyEntity;
                        newEntity.Poly.Remove(handle.Location);
                    }
                    if (newEntity != null)
                    {
                        // The original entity is left unmodified and passed to the task together
                        // with its edited clone. Redo performs the swap now, AddTask records it,
                        // and the early return keeps the base tool from also handling this click.
                        ReplaceEntityTask task = new ReplaceEntityTask(Pattern.Entities, edited, newEntity);
                        task.Redo();
                        Document.AddTask(task);
                        Host.Invalidate();
                        return;
                    }
                }
            }

            base.MouseDown(button);
        }
    }
}
