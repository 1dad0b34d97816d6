/*
 * Records a nesting step in which each object moves by its own offset, held index by index beside
 * the objects, so the step can be toggled back and forth. Each Undo or Redo call adds every
 * object's offset to its position and then negates that offset, so calls must alternate. A later
 * plain move of the same objects is absorbed by adding its single offset to every entry, and a
 * later nest step by adding the offsets pairwise.
 */
using System;
using System.Collections.Generic;
using Quaneren.Mathematics;
using Quaneren.Core;

namespace Quaneren.UI
{
	internal class NestTask : Quaneren.UI.Task
	{
		private IToolHost _host;
		private ILocation2d[] _objs;
		private Point2d[] _vs;
		public NestTask(Point2d[] vs, IToolHost host, ILocation2d[] objects)
		{
			if (objects == null)
				throw new ArgumentNullException("objects");
			if (objects.Length == 0)
				throw new ArgumentException("No objects to move.", "objects");
			_objs = objects;
			// The offset array is kept as given rather than copied, so Undo negates the caller's
			// array in place; it needs at least one entry per object.
			_vs = vs;
			_host = host;
		}
		public NestTask(Point2d[] vs, IToolHost host, IEnumerable<Copy> copies)
		{
			if (copies == null)
				throw new ArgumentNullException("copies");
			List<Copy> tmp = new List<Copy>(copies);
			if (tmp.Count == 0)
				throw new ArgumentException("No copies to move.", "copies");
			_objs = new ILocation2d[tmp.Count];
			int index = 0;
			foreach (Copy c in tmp)
				_objs[index++] = c;
			_vs = vs;
			_host = host;
		}
		public NestTask(Point2d[] vs, IToolHost host, IEnumerable<Pattern> pats)
		{
			if (pats == null)
				throw new ArgumentNullException("pats");
			List<Pattern> tmp = new List<Pattern>(pats);
			if (tmp.Count == 0)
				throw new ArgumentException("No patterns to move.", "pats");
			_objs = new ILocation2d[tmp.Count];
			int index = 0;
			foreach (Pattern p in tmp)
				_objs[index++] = p;
			_vs = vs;
			_host = host;
		}

		public override void Undo()
		{
			for (int i = 0; i < _objs.Length; ++i)
			{
				ILocation2d loc = _objs[i];
				loc.Position += _vs[i];

				_vs[i] = -_vs[i];
			}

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
			get
			{
				if (_objs[0] is Copy)
					return "Nest Copy";
				else if (_objs[0] is Pattern)
					return "Nest Pattern";
				else
					return "Nest";
			}
		}

		protected override Task MergeCore(Task newTask)
		{
			if (newTask is MoveTask)
			{
				MoveTask mt = newTask as MoveTask;
				if (MoveTask.AllObjectsMatch(_objs, mt.Objects))
				{
					for (int i = 0; i < _vs.Length; ++i)
						_vs[i] += mt.Offset;

					return this;
				}
			}
			else if (newTask is NestTask)
			{
				NestTask nt = newTask as NestTask;
				// Another nest step of the same objects is folded in index by index, by adding its
				// offsets.
				if (MoveTask.AllObjectsMatch(_objs, nt._objs))
				{
					for (int i = 0; i < _vs.Length; ++i)
						_vs[i] += nt._vs[i];

					return this;
				}
			}

			return null;
		}

		public override bool IsValid
		{
			// Reports valid whatever the offsets are, unlike MoveTask, which is invalid at a zero
			// offset.
			get { return true; }
		}
		#endregion
	}
}
