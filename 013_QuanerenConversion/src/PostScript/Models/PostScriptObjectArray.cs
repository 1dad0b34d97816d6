/*
 * Holds PostScript arrays as a list of objects with range-checked indexing, plus a view type that
 * maps its own indexes onto a window of another array. The view overrides Length, the indexer and
 * Objects, so all its element reads and writes go through the source's indexer, while the base
 * Dump, ToString and CheckIndex work unchanged because they use those overridable members.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Quaneren.Conversion.PostScript.Models
{
	/// <summary>
	/// A PostScript array (literal, as built by [ ... ]); executing it pushes it. Subarrays
	/// (PostScriptSubArray) share the elements of the array they were taken from.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptObjectArray : PostScriptObject
	{
		private List<PostScriptObject> _objects = new List<PostScriptObject>();

		public PostScriptObjectArray()
		{
		}

		public override string GetPostScriptTypeName
		{
			get { return "arraytype"; }
		}

		public override bool IsExecutable { get; set; }

		public override bool IsReadOnly { get; set; }

		public virtual List<PostScriptObject> Objects
		{
			get { return _objects; }
			// A null assignment becomes an empty list; otherwise the given list itself becomes the
			// array's storage, with no copy.
			set { _objects = value ?? new List<PostScriptObject>(); }
		}

		public virtual int Length
		{
			get { return _objects.Count; }
		}

		[IndexerName("FromIndex")]
		public virtual PostScriptObject this[int index]
		{
			get
			{
				CheckIndex(index);
				return _objects[index];
			}
			set
			{
				CheckIndex(index);
				// The index is checked first, so a bad index on a read-only array reports
				// rangecheck, not invalidaccess.
				if (IsReadOnly)
					throw new PostScriptParseException("invalidaccess: array is read-only", "invalidaccess");
				_objects[index] = value;
			}
		}

		public virtual void Add(PostScriptObject obj)
		{
			_objects.Add(obj);
		}

		public override string ToString()
		{
			return "[array " + Length.ToString(CultureInfo.InvariantCulture) + "]";
		}

		public override void Dump()
		{
			// When BeginDump returns false, nothing is written and EndDump is not called.
			if (!ImportLog.BeginDump(this))
				return;
			ImportLog.Write("[");
			for (int i = 0; i < Length; i++)
			{
				if (i > 0)
					ImportLog.Write(" ");
				PostScriptObject obj = this[i];
				// Add accepts any reference, so a null element is logged as <null> instead of
				// dumped.
				if (obj == null)
					ImportLog.Write("<null>");
				else
					obj.Dump();
			}
			ImportLog.Write("]");
			ImportLog.EndDump(this);
		}

		protected void CheckIndex(int index)
		{
			// Valid indexes run from 0 to Length - 1, so every index is out of range for an empty
			// array.
			if (index < 0 || index >= Length)
				throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "rangecheck: array index {0} out of range", index), "rangecheck");
		}
	}

	/// <summary>
	/// A view of length elements of another array, starting at start; reads and writes go to the
	/// source array.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptSubArray : PostScriptObjectArray
	{
		private readonly PostScriptObjectArray _source;
		private readonly int _start;
		private readonly int _length;

		public PostScriptSubArray(PostScriptObjectArray source, int start, int length)
		{
			// For a source of length 5, start 2 with length 3 passes (2 + 3 = 5), but start 3 with
			// length 3 fails.
			if (source == null || start < 0 || length < 0 || start + length > source.Length)
				throw new PostScriptParseException("rangecheck: subarray out of range", "rangecheck");
			_source = source;
			_start = start;
			_length = length;
		}

		public override int Length
		{
			get { return _length; }
		}

		public override PostScriptObject this[int index]
		{
			get
			{
				CheckIndex(index);
				// With a start of 2, view index 1 reads source element 3; the source indexer
				// checks its own range again.
				return _source[_start + index];
			}
			set
			{
				CheckIndex(index);
				// The source indexer applies the source's read-only flag, not this view's.
				_source[_start + index] = value;
			}
		}

		public override List<PostScriptObject> Objects
		{
			get
			{
				// The list is fresh, so changing it does not touch the source; only assigning
				// Objects writes back.
				var result = new List<PostScriptObject>(_length);
				for (int i = 0; i < _length; i++)
					result.Add(this[i]);
				return result;
			}
			set
			{
				if (value == null || value.Count != _length)
					throw new PostScriptParseException("rangecheck: subarray length cannot change", "rangecheck");
				for (int i = 0; i < _length; i++)
					this[i] = value[i];
			}
		}

		public override void Add(PostScriptObject obj)
		{
			// The window over the source is fixed, so appending is refused.
			throw new PostScriptParseException("Cannot add to a subarray.");
		}
	}
}
