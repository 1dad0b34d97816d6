using System;
using System.Globalization;
using System.Threading;

namespace Quaneren.Conversion.PostScript.Models
{
	/// <summary>
	/// Base of every object the interpreter handles. Executing an object that is not an operator,
	/// procedure, executable name or file pushes it onto the operand stack. Objects order by
	/// identity (creation order), so they can key the interpreter's sorted lists.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public abstract class PostScriptObject : IComparable
	{
		private static long _lastIdentity;
		private readonly long _identity = Interlocked.Increment(ref _lastIdentity);

		/// <summary>
		/// The PostScript type name that the type operator returns, e.g. "integertype".
		/// </summary>
		public abstract string GetPostScriptTypeName { get; }

		public abstract bool IsReadOnly { get; set; }

		public abstract bool IsExecutable { get; set; }

		/// <summary>
		/// Writes the object to the import log.
		/// </summary>
		public abstract void Dump();

		public virtual void Execute(PostScriptContext postScriptContext)
		{
			postScriptContext.Push(this);
		}

		/// <summary>
		/// A copy for the operand stack; composite objects share their value, as in PostScript.
		/// </summary>
		public virtual PostScriptObject Copy()
		{
			return this;
		}

		/// <summary>
		/// The relational operators of gt, ge, lt and le: numbers compare by value and strings by
		/// their characters; other operands are a type error.
		/// </summary>
		public static bool operator >(PostScriptObject a, PostScriptObject b)
		{
			return CompareValues(a, b) > 0;
		}

		public static bool operator <(PostScriptObject a, PostScriptObject b)
		{
			return CompareValues(a, b) < 0;
		}

		public static bool operator >=(PostScriptObject a, PostScriptObject b)
		{
			return CompareValues(a, b) >= 0;
		}

		public static bool operator <=(PostScriptObject a, PostScriptObject b)
		{
			return CompareValues(a, b) <= 0;
		}

		private static int CompareValues(PostScriptObject a, PostScriptObject b)
		{
			if (a is PostScriptNumber numberA && b is PostScriptNumber numberB)
				return numberA.DoubleValue.CompareTo(numberB.DoubleValue);
			if (a is PostScriptString stringA && b is PostScriptString stringB)
				return string.CompareOrdinal(stringA.StringValue, stringB.StringValue);
			throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "typecheck: cannot compare {0} and {1}", a, b), "typecheck");
		}

		public int CompareTo(object obj)
		{
			if (!(obj is PostScriptObject other))
				return 1;
			return _identity.CompareTo(other._identity);
		}
	}
}
