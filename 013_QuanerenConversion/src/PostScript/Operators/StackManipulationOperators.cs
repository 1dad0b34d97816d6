/*
 * Defines the operand-stack operators, each class bound to a PostScript name by its
 * BuiltInOperator attribute and working only through the shared PostScriptContext. Most pop their
 * operands and push results; copy and index pop a block of objects, push the same block back and
 * then push copies, so the originals keep their place. The counting operators push sizes of the
 * operand, dictionary or execution stacks, and the mark class only reports marktype as its type
 * name.
 */
using System;
using System.Collections.Generic;
using Quaneren.Conversion.PostScript.Models;

namespace Quaneren.Conversion.PostScript.Operators
{
	[BuiltInOperator("dup")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class DuplicateTopOperator : StackOperator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			PostScriptObject ob1 = postScriptContext.Pop();
			postScriptContext.Push(ob1);
			// The same reference goes on twice, unlike copy and index, which push Copy results.
			postScriptContext.Push(ob1); // push again (dup)
		}
	}

	[BuiltInOperator("exch")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class ExchangeOperator : StackOperator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			// ob2 is the top; pushing it first leaves it second, so 1 2 exch gives 2 1.
			PostScriptObject ob2 = postScriptContext.Pop();
			PostScriptObject ob1 = postScriptContext.Pop();
			postScriptContext.Push(ob2);
			postScriptContext.Push(ob1);
		}
	}

	[BuiltInOperator("copy")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class CopyOperator : StackOperator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			PostScriptObject obj1 = postScriptContext.Pop();
			// An integer on top selects the n-copy form; it is pushed back so ExecCopyN can pop it
			// through PopNonNegativeInteger.
			PostScriptInteger intObj1 = obj1 as PostScriptInteger;
			if (intObj1 != null)
			{
				// Count I copy -
                postScriptContext.Push(intObj1);
				ExecCopyN(postScriptContext);
				return;
			}

			// string|array array|string copy - Copy string|array into leading subarray of array|string, return subarray
			PostScriptString strObj1 = obj1 as PostScriptString;
			if (strObj1 != null)
			{
				// The popped top is the destination and the string under it is the source, so (ab)
				// (xyz) copy writes a and b into the destination and pushes a two-character
				// substring of it.
				PostScriptString strObj2 = postScriptContext.PopString();
				ExecCopySub(postScriptContext, strObj2, strObj1);
				return;
			}

			PostScriptObjectArray arrObj1 = obj1 as PostScriptObjectArray;
			if (arrObj1 != null)
			{
				PostScriptObjectArray arrObj2 = postScriptContext.PopArray();
				ExecCopySub(postScriptContext, arrObj2, arrObj1);
			}
		}

		private void ExecCopySub(PostScriptContext postScriptContext, PostScriptString strA, PostScriptString strB)
		{
			// The destination must hold the whole source; a longer destination keeps its trailing
			// characters unchanged.
			if (strB.Length < strA.Length)
			{
				throw new PostScriptParseException(
					"The second string must be at least as long as the first.");
			}
			for (int i = 0; i < strA.Length; i++)
			{
				strB[i] = strA[i];
			}
			// The result is a PostScriptSubString over the changed destination covering its first
			// strA.Length characters, not a new string.
			postScriptContext.Push(new PostScriptSubString(strB, 0, strA.Length));
		}

		private void ExecCopySub(PostScriptContext postScriptContext, PostScriptObjectArray arrayA,
			PostScriptObjectArray arrayB)
		{
			if (arrayB.Length < arrayA.Length)
			{
				throw new PostScriptParseException("The second array must be at least as long as the first.");
			}

			// Each element is copied once and that one copy goes into both the destination and the
			// result, so the result is a separate PostScriptObjectArray that shares its elements
			// with arrayB rather than a view of it.
			var newObjects = new List<PostScriptObject>(arrayA.Length);
			for (int i = 0; i < arrayA.Length; i++)
			{
				var copy = arrayA[i].Copy();
				newObjects.Add(copy);
				arrayB[i] = copy;
			}

			var subArray = new PostScriptObjectArray {Objects = newObjects};
			postScriptContext.Push(subArray);
		}

		private void ExecCopyN(PostScriptContext postScriptContext)
		{
			// int copy -
			// Duplicates the top int elements on the operand stack. (If int is zero, copy copies nothing.) 
			// Example - 1 2 3 2 copy 	yields	 1 2 3 2 3
			int count = postScriptContext.PopNonNegativeInteger();
			if (count == 0)
			{
				return;
			}
			// The popped block is pushed back unchanged before the copies, and the copies follow
			// the order Pop returned, which Push restores.
			List<PostScriptObject> objs = postScriptContext.Pop(count);
			postScriptContext.Push(objs);
			var copies = new List<PostScriptObject>(count);
			for (int i = 0; i < count; i++)
			{
				copies.Add(objs[i].Copy());
			}
			postScriptContext.Push(copies);
		}
	}


	[BuiltInOperator("index")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class IndexOperator : StackOperator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			// n must be below the stack size so that Pop(n+1) has enough items; with three items n
			// can be 0 to 2.
			int n = postScriptContext.PopNonNegativeInteger();
			if (n >= postScriptContext.ObjectStack.Count)
			{
				throw new PostScriptParseException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Expected index less than {0}, Got {1}", postScriptContext.ObjectStack.Count, n));
			}
			List<PostScriptObject> objs = postScriptContext.Pop(n+1);
			postScriptContext.Push(objs);
			// A Copy is pushed, not the original reference.
			postScriptContext.Push(objs[n].Copy());
		}
	}

	[BuiltInOperator("clear")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class ClearOperator : StackOperator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			// Clears everything on the operand stack, marks included.
			postScriptContext.ObjectStack.Clear();
		}
	}

	[BuiltInOperator("mark")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptMark : StackOperator
	{
		public override string GetPostScriptTypeName
		{
			get { return "marktype"; }
		}
	}

	[BuiltInOperator("count")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class CountOperator : StackOperator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			// The size is taken before the push, so an empty stack gives 0.
			postScriptContext.Push(new PostScriptInteger(postScriptContext.ObjectStack.Count));
		}
	}

	[BuiltInOperator("counttomark")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class CountToMarkOperator : Operator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			postScriptContext.Push(postScriptContext.CountToMark());
		}
	}

	[BuiltInOperator("countdictstack")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class CountDictionaryStackOperator : Operator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			// Push is given the raw int count here, where count wraps its value in
			// PostScriptInteger.
			postScriptContext.Push(postScriptContext.Dictionaries.Count);
		}
	}

	[BuiltInOperator("countexecstack")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class CountExecuteStackOperator : Operator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
            postScriptContext.Push(postScriptContext.ExecutionStack.Count);
        }
	}

	[BuiltInOperator("cleartomark")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class ClearToMarkOperator : Operator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			postScriptContext.ClearToMark();
		}
	}

	[BuiltInOperator("roll")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class RollOperator : StackOperator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			// Amount is on top and size under it: 3 1 roll rotates the top three items by one.
			// Only size is checked here, so zero or negative sizes raise a parse error while any
			// amount is passed to Roll.
			var amt = postScriptContext.PopInteger();
			var size = postScriptContext.PopInteger();
			if (size <= 0)
			{
				throw new PostScriptParseException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Expected Positive Integer, Got {0}", size));
			}
			postScriptContext.Roll(size, amt);
		}
	}
}
