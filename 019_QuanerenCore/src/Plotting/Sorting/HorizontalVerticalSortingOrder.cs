/*
 * Names four sorting orders; the data contract attributes let each value serialize by its member
 * name.
 */
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting.Sorting
{
	[DataContract]
	[System.Reflection.Obfuscation(Exclude = true)]
	public enum HorizontalVerticalSortingOrder
	{
		[EnumMember]
		Horizontal,

		[EnumMember]
		Vertical,

		[EnumMember]
		Discrete,

		[EnumMember]
		Other
	}
}
