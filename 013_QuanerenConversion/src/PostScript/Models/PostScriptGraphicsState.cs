namespace Quaneren.Conversion.PostScript.Models
{
	/// <summary>
	/// A saved graphics state (gsave, currentgstate): a copy of the transformation matrix taken
	/// when the state was made, so later changes to the current matrix do not alter it.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptGraphicsState : PostScriptObject
	{
		public PostScriptGraphicsState(PostScriptMatrix m)
		{
			Transform = new PostScriptMatrix();
			if (m != null)
				Transform.Set(m);
		}

		public PostScriptMatrix Transform { get; }

		/// <summary>
		/// Copies another state into this one.
		/// </summary>
		public void Set(PostScriptGraphicsState state)
		{
			Transform.Set(state.Transform);
		}

		public override string GetPostScriptTypeName
		{
			get { return "gstatetype"; }
		}

		public override bool IsExecutable { get; set; }

		public override bool IsReadOnly { get; set; }

		public override void Dump()
		{
			ImportLog.BeginDump();
			ImportLog.Write("gstate ");
			Transform.Dump();
			ImportLog.EndDump();
		}
	}
}
