/*
 * Represents PostScript null as one shared instance that reports nulltype; executing it uses the
 * base behaviour, which pushes it onto the operand stack.
 */
namespace Quaneren.Conversion.PostScript.Models
{
	/// <summary>
	/// The PostScript null object; one shared instance.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptNull : PostScriptObject
	{
		public static readonly PostScriptNull Null = new PostScriptNull();

		private PostScriptNull()
		{
		}

		public override string GetPostScriptTypeName
		{
			get { return "nulltype"; }
		}

		public override bool IsReadOnly
		{
			get { return true; }
			// Setting is ignored, so no caller can change the one instance that all nulls share.
			set { }
		}

		public override bool IsExecutable
		{
			get { return false; }
			set { }
		}

		public override string ToString()
		{
			return "null";
		}

		public override void Dump()
		{
			ImportLog.Write("null");
		}
	}
}
