/*
 * Unlock4 is 0 and Unlock5 is 5; they serialize as "4" and "5".
 */
using System.Runtime.Serialization;

namespace Quaneren.Security
{
	[DataContract]
	public enum UnlockVersion
	{
		[EnumMember(Value = "4")]
		Unlock4,
		[EnumMember(Value = "5")]
		Unlock5 = 5
	}
}
