/*
 * Records a translation applied to objects with a settable position, such as copies or patterns,
 * so it can be toggled back and forth and merged with later moves of the same objects. Each Undo
 * or Redo call adds the stored offset to every position and then negates it, so calls must
 * alternate; the host, when present, is asked to redraw. NestTask reuses the object comparison
 * here and reads the public offset and object list to absorb these moves.
 */
using System;
using System.Collections.Generic;
using Quaneren.Mathematics;
using Quaneren.Core;

namespace Quaneren.UI
{
	internal class MoveTask : Quaneren.UI.Task
	{
		private IToolHost _host;
		private ILocation2d[] _objs;
		private Point2d _v;
		public ILocation2d[] Objects
		{
			get { return _objs; }
		}
		public Point2d Offset
		{
			get { return _v; }
		}
		public MoveTask(Point2d v, IToolHost host, ILocation2d[] objects)
		{
			if (objects == null)
				throw new ArgumentNullException("objects");
			if (objects.Length == 0)
				throw new ArgumentException("No objects to move.", "objects");
			_objs = objects;
			_v = v;
			_host = host;
		}
		public MoveTask(Point2d v, IToolHost host, IEnumerable<Copy> copies)
		{
			if (copies == null)
				throw new ArgumentNullException("copies");
			List<Copy> tmp = new List<Copy>(copies);
			if (tmp.Count == 0)
				throw new ArgumentException("No copies to move.", "copies");
			// The typed sequence is widened into the shared ILocation2d array, and its enumeration
			// order becomes the order that merging compares by.
			_objs = new ILocation2d[tmp.Count];
			int index = 0;
			foreach (Copy c in tmp)
				_objs[index++] = c;
			_v = v;
			_host = host;
		}
		public MoveTask(Point2d v, IToolHost host, IEnumerable<Pattern> pats)
		{
			if (pats == null)
				throw new ArgumentNullException("pats");
			List<Pattern> tmp = new List<Pattern>(pats);
			if (tmp.Count == 0)
				throw new ArgumentException("No patterns to move.", "pats");
			_objs = new ILocation2d[tmp.Count];
			int index = 0;
			foreach(Pattern p in tmp)
				_objs[index++] = p;
			_v = v;
			_host = host;
		}


		public override void Undo()
		{
			foreach (ILocation2d loc in _objs)
				loc.Position += _v;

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
			get 
			{
				// Only the first object decides the label, so a mixed array is named after its
				// first element.
				if (_objs[0] is Copy)
					return "Move Copy";
				else if (_objs[0] is Pattern)
					return "Move Pattern";
				else
					return "Move";
			}
		}

		protected override Task MergeCore(Task newTask)
		{
			if (newTask is MoveTask)
			{
				MoveTask mt = newTask as MoveTask;
				if (AllObjectsMatch(_objs, mt._objs))
				{
					_v += mt._v;
					return this;
				}
			}
			return null;
		}
		internal static bool AllObjectsMatch(ILocation2d[] A, ILocation2d[] B)
		{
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
