using System.Reflection;

namespace Quaneren.Core.Serialization
{
	/// <summary>
	/// Marks an atomic object.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public interface IAtomicObject
	{
		/// <summary>
		/// Copies state from the given source into this instance.
		/// </summary>
		void CopyFrom<T>(T dataSource);
	}
}
