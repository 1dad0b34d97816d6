/*
 * Wraps one read-only line of console output.
 */
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Debugging
{
	public class DebugLineItem : ObservableObject
	{
		public DebugLineItem(string value)
		{
			Value = value;
		}
	
		public string Value { get; }
	}
}
