/*
 * Right-clicking a single line or polyline rotates the current selection, with that entity added
 * to it, about the centre of the selection's extents. The rotation is the negative of the entity's
 * Start-to-End angle. It runs as a RotateEntityTask that is applied and then recorded in the
 * document, and any other click goes to EntityTool.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Quaneren.Mathematics;
using Quaneren.Core;

namespace Quaneren.UI
{
    public class AlignTool : EntityTool
    {
        public AlignTool(IToolHost host)
            : base(host)
        {
        }

        public override string Name
        {
            get { return "Align"; }
        }

        public override void MouseDown(MouseButtons button)
        {
            if (button == MouseButtons.Right)
            {
                List<Entity> hits = new List<Entity>(HitTest(DownPoint));
                if (hits.Count == 1 && 
                    (hits[0] is LineEntity || hits[0] is PolyEntity))
                {
                    ContinuousEntity line = hits[0] as ContinuousEntity;
                    Line2d lineticker = new Line2d(line.Start, line.End);
                    // Selecting the clicked entity first makes it part of both the extents and the
                    // set that gets rotated.
                    if (!line.IsSelected) line.IsSelected = true;
                    MinMax extents = new MinMax(Pattern.Entities.Selected);
                    double angle = lineticker.V.Angle;
                    // A zero angle is replaced by PI, so an already horizontal line still rotates,
                    // by a half turn.
                    if (angle == 0) angle = Math.PI;
                    Task task = new RotateEntityTask(-angle, true, extents.Center, Host,
                        Pattern.Entities.Selected);
                    task.Redo();
                    Document.AddTask(task);
                    return;
                }
            }

            base.MouseDown(button);
        }
    }
}
