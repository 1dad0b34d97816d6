using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Templates.Engine.Variables
{
	/// <summary>
	/// Contains data for a variable's tool pair data.
	/// </summary>
	[DataContract]
	[Serializable]
	[Obfuscation(Exclude = true)]
	public class VariableToolSet
	{
		/// <summary>
		/// Absolute ID of the tool used when the variable evaluates to false.
		/// </summary>
		[DataMember(Name = "FalseTool")]
		private readonly Guid _falseTool;

		/// <summary>
		/// Absolute ID of the tool used when the variable evaluates to true.
		/// </summary>
		[DataMember(Name = "TrueTool")]
		private readonly Guid _trueTool;

		#region Constructors

		/// <summary>
		/// Initializes a new <see cref="VariableToolSet"/>.
		/// </summary>
		/// <param name="trueTool">The ID of the tool used when the variable resolves to TRUE.</param>
		/// <param name="falseTool">The ID of the tool used when the variable resolves to FALSE.</param>
		public VariableToolSet(Guid trueTool, Guid falseTool)
		{
			// The constructor takes the true tool first but stores the false tool first; callers
			// must pass the arguments in the (true, false) order.
			_falseTool = falseTool;
			_trueTool = trueTool;
		}

		#endregion

		/// <summary>
		/// Absolute ID of the tool used when the variable evaluates to false.
		/// </summary>
		public Guid FalseTool => _falseTool;

		/// <summary>
		/// Absolute ID of the tool used when the variable evaluates to true.
		/// </summary>
		public Guid TrueTool => _trueTool;
	}
}
