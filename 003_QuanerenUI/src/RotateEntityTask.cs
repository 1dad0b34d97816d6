using System;
using System.Collections.Generic;
using System.Linq;

using Quaneren.Core;
using Quaneren.Mathematics;

namespace Quaneren.UI
{
    /// <summary>
    /// Undo step that turns entities by an angle: together about a centre, or each about its own
    /// centre. Undo and Redo are the same call: each turns by the stored angle and then flips its
    /// sign. Steps of the same turn merge into one.
    /// </summary>
    internal class RotateEntityTask : Quaneren.UI.Task
    {
        private readonly IToolHost _host;
        private readonly Entity[] _ents;
        private readonly Point2d _center;
        private readonly bool _aboutCenter;
        private double _angle;

        public RotateEntityTask(double angle, bool aboutCenter, Point2d center, IToolHost host, IEnumerable<Entity> ents)
        {
            _ents = ents.ToArray();
            _center = center;
            _aboutCenter = aboutCenter;
            _host = host;
            _angle = angle;
        }

        public override string Description
        {
            get { return "Rotate Entity"; }
        }

        public override bool IsValid
        {
            get { return _angle != 0 && _ents.Length > 0; }
        }

        public override void Undo()
        {
            foreach (Entity ent in _ents)
            {
                Point2d center = _aboutCenter ? _center : ent.Center;
                Transform2d tm = new Transform2d();
                tm.Translate(-center);
                tm.Rotate(_angle);
                tm.Translate(center);
                ent.Transform(tm);
            }
            _angle = -_angle;
            if (_host != null)
                _host.Invalidate();
        }

        public override void Redo()
        {
            Undo();
        }

        protected override Task MergeCore(Task newTask)
        {
            RotateEntityTask rot = newTask as RotateEntityTask;
            if (rot != null && rot._aboutCenter == _aboutCenter && rot._center == _center && MoveEntityTask.AllObjectsMatch(_ents, rot._ents))
            {
                _angle += rot._angle;
                return this;
            }
            return null;
        }
    }
}
