/*
 * Right-click tool that extends or trims lines against a continuous entity hit under the cursor;
 * other buttons go to the base EntityTool. The selected continuous entities are cloned and swapped
 * in through a ReplaceMultipleEntitiesTask that is run and then recorded, and all later edits act
 * on the clones. ExtendToIntersect moves the end of each line nearer a reference point onto the
 * closest intersection with the hit entity's path, then returns the end points. With exactly two
 * selected entities, one of them being the hit one, a second pass makes the two meet at a corner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using System.Windows.Forms;
using Quaneren.Mathematics;

namespace Quaneren.UI
{
    public class ExtendTrimTool: EntityTool
    {
        public ExtendTrimTool(IToolHost host)
            : base(host)
        {

        }

        public override string Name
        {
            get
            {
                return "Extend Trim";
            }
        }

        public override void MouseDown(MouseButtons button)
        {
            if (button == MouseButtons.Right)
            {
                // The right click acts only if exactly one entity lies under the press point and
                // that entity is continuous.
                List<Entity> entsList = new List<Entity>(HitTest(DownPoint));

                if (entsList.Count != 1)
                    return;
                if (!(entsList[0] is ContinuousEntity))
                    return;
                ContinuousEntity entHit = entsList[0] as ContinuousEntity;

                List<ContinuousEntity> entsOrig = new List<ContinuousEntity>();
                foreach(Entity ent in Pattern.Entities.Selected) {
                    if (ent is ContinuousEntity)
                        entsOrig.Add(ent as ContinuousEntity);
                }

                // In this branch, entHit is swapped for its clone and entsOrig ends up holding
                // only the clone of the other selected entity.
                if(entsOrig.Count == 2 && entsOrig.Contains(entHit)) { // Number and placement of edits indicates a trim
                    Entity[] oldEnts = entsOrig.ToArray();
                    entsOrig.Clear();
                    List<Entity> newEnts = new List<Entity>();
                    foreach (Entity ent in oldEnts)
                    {
                        ContinuousEntity clone = ent.Clone() as ContinuousEntity;
                        newEnts.Add(clone);
                        if (entHit == ent)
                            entHit = clone;
                        else
                            entsOrig.Add(clone);
                    }

                    Task replaceOldEnts = new ReplaceMultipleEntitiesTask(Pattern.Entities, oldEnts, newEnts.ToArray());
                    // Redo performs the replacement now, and AddTask records it in the document.
                    replaceOldEnts.Redo();
                    Document.AddTask(replaceOldEnts);

                    // The other entity's end nearer the click moves onto the hit entity's path.
                    // The returned array holds that entity's resulting end point.
                    Point2d[] ptIntersect = ExtendToIntersect(entHit, entsOrig, DownPoint); // Calculate the new edit point.

                    if (ptIntersect.Length != 1)
                        return;

                    //Reextend the first edit, then moves as needed the second edit. 
                    ContinuousEntity entHit2 = entsOrig[0];
                    entsOrig[0] = entHit;
                    Poly2d path = new Poly2d(entHit.GetPoly(0.001));
                    // If that end point is more than 0.01 from the hit path, the other entity did
                    // not reach it, so the hit entity is extended toward that point instead.
                    // Otherwise the hit entity's end nearer the click is moved onto the other
                    // entity's path.
                    if (path.DistanceTo(ptIntersect[0]) > 0.01)
                        ExtendToIntersect(entHit2, entsOrig, ptIntersect[0], false);
                    else
                        ExtendToIntersect(entHit2, entsOrig, DownPoint, true);

                } else { // No other edits; an extendtrim was performed. 
                    Entity[] oldEnts = entsOrig.ToArray();                    
                    entsOrig.Clear();
                    foreach (Entity ent in oldEnts)
                        entsOrig.Add(ent.Clone() as ContinuousEntity);

                    Task replaceOldEnts = new ReplaceMultipleEntitiesTask(Pattern.Entities, oldEnts, entsOrig.ToArray());
                    replaceOldEnts.Redo(); 
                    Document.AddTask(replaceOldEnts);

                    // In this branch, every selected continuous clone is processed against the hit
                    // entity, using the click as the reference point.
                    ExtendToIntersect(entHit, entsOrig, DownPoint);
                }

                Host.Invalidate();
            }
            else
            {
                base.MouseDown(button);
            }
        }

        private Point2d[] ExtendToIntersect(ContinuousEntity entHit, List<ContinuousEntity> ents, Point2d ptDown) {
            return ExtendToIntersect(entHit, ents, ptDown, false);
        }

        /// <summary>
        /// Only LineEntity instances are changed. Other continuous entities, and the entry equal to
        /// entHit, just add their End to the result.
        /// </summary>
        private Point2d[] ExtendToIntersect(ContinuousEntity entHit, List<ContinuousEntity> ents, Point2d ptDown, bool bFindPointToMove) {
            Poly2d pathHit = new Poly2d(entHit.GetPoly(0.001));
            Poly2d pathOrig = new Poly2d();

            foreach (ContinuousEntity ent in ents)
            {
                if (ent == entHit)
                {
                    pathOrig.Add(ent.End);
                    continue;
                }

                // The entity is reversed when needed so that End is the end nearer ptDown, and
                // that end is the one moved. It is reversed back afterwards.
                bool startIsCloser = ent.Start.DistanceTo(ptDown) < ent.End.DistanceTo(ptDown);
                if (startIsCloser)
                    ent.Reverse();
                if (ent is LineEntity)
                {
                    LineEntity line = ent as LineEntity;
                    double closest = Double.MaxValue;
                    Point2d closestPoint = Point2d.Zero;
                    // Only intersection points whose code ranks above InputWasColinear are kept,
                    // and of these the one nearest ptDown wins. If none is found, Double.MaxValue
                    // stays and the line is left unchanged.
                    foreach (Point2d p in pathHit.Intersect(line.Line, code => code > IntersectionCode.InputWasColinear))
                    {
                        double dist = p.DistanceTo(ptDown);
                        if (dist < closest)
                        {
                            closest = dist;
                            closestPoint = p;
                        }
                    }
                    if (closest < Double.MaxValue)
                        line.B = closestPoint;
                }
                pathOrig.Add(ent.End);
                if (startIsCloser)
                    ent.Reverse();
            }
            Point2d[] ptIntersect = pathOrig.ToArray();

            return ptIntersect;
        }
    }
}
