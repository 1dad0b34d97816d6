using System;
using Quaneren.Core;

namespace Quaneren.PatternSmith.PatternEditing
{
	/// <summary>
	/// Raised when an edit is finalized. A handler is expected to fill in FinalPattern.
	/// </summary>
	public class FinalizeEditRequestedEventArgs : EventArgs
	{
		public FinalizeEditRequestedEventArgs(FinalizeEditOption option)
		{
			Option = option;
		}

		/// <summary>
		/// Represents the option the user has selected when finalizing an edited pattern.
		/// </summary>
		public FinalizeEditOption Option { get; }

		/// <summary>
		/// The final pattern after all editing is complete.
		/// </summary>
		public Pattern FinalPattern { get; set; }
	}
}
