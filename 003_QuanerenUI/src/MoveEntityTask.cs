/*
 * Records a translation of a fixed entity set so it can be toggled back and forth, and folds
 * repeated moves of the same entities into one step. Undo and Redo share one path: each call
 * transforms every entity by the stored offset and then negates it, so calls must alternate.
 * Merging sums the offsets, e.g. (1,0) followed by (2,3) gives (3,3).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Mathematics;
using Quaneren.Core;

namespace Quaneren.UI
{
	internal class MoveEntityTask : Quaneren.UI.Task
	{
		private IToolHost _host;
		private Entity[] _ents;
		private Point2d _v;
		public Entity[] Entities
		{
			get { return _ents; }
		}
		public Point2d Offset
		{
			get { return _v; }
		}
		public MoveEntityTask(Point2d v, IToolHost host, params Entity[] ents)
		{
			if (ents == null)
				throw new ArgumentNullException("ents");
			if (ents.Length == 0)
				throw new ArgumentException("No entities to move.", "ents");
			_ents = ents;
			_v = v;
			_host = host;
		}
		public MoveEntityTask(Point2d v, IToolHost host, IEnumerable<Entity> ents)
		{
			if (ents == null)
				throw new ArgumentNullException("ents");
			// The sequence is copied into a list so it is enumerated only once and its count can
			// be checked before the array is built.
			List<Entity> tmp = new List<Entity>(ents);
			if (tmp.Count == 0)
				throw new ArgumentException("No entities to move.", "ents");
			_ents = tmp.ToArray();
			_v = v;
			_host = host;
		}
		public override void Undo()
		{
			Transform2d xform = new Transform2d();
			xform.Translate(_v);

			foreach (Entity ent in _ents)
				ent.Transform(xform);

			_v = -_v;

			if (_host != null)
				_host.Invalidate();
		}
		public override void Redo()
		{
			this.Undo();
		}

		#region Task Member

		public override string Description
		{
			get { return "Move Entity"; }
		}

		protected override Task MergeCore(Task newTask)
		{
			if (newTask is MoveEntityTask)
			{
				MoveEntityTask mve = newTask as MoveEntityTask;
				if (AllObjectsMatch(_ents, mve._ents))
				{
					_v += mve._v;
					return this;
				}
			}
			return null;
		}
		internal static bool AllObjectsMatch(Entity[] A, Entity[] B)
		{
			// Entities are compared pairwise by index, so the same set given in a different order
			// does not merge.
			if (B.Length != A.Length)
				return false;
			for (int i = 0; i < A.Length; ++i)
				if (A[i] != B[i])
					return false;
			return true;
		}
		public override bool IsValid
		{
			get { return !_v.IsZero; }
		}
		#endregion
	}
}
