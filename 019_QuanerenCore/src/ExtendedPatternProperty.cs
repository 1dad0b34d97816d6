/*
 * Abstract base for named pattern properties that data-contract serialization can round-trip; its
 * KnownType hook supplies the subclasses found in loaded assemblies so the serializer can read and
 * write them where the base type is declared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Reflection;
using Quaneren.Core.Serialization;

namespace Quaneren.Core
{
    [Serializable]
	[DataContract(Name = "ExtendedPatternProperty", Namespace = "http://quaneren.example/xml")]
	[DebuggerDisplay ("Name = {Name}")]
	[KnownType("GetDerivedTypes")]
	[Obfuscation(Exclude = true)]
	public abstract class ExtendedPatternProperty
	{
		/// <summary>
		/// Serialized as Name; readable only through the Name property.
		/// </summary>
		[DataMember(Name = "Name")]
		private string _name;

		#region abstract members

		public abstract ExtendedPatternProperty Clone();

		#endregion

		protected ExtendedPatternProperty(String name)
		{
			_name = name;
		}

		public String Name => _name;

		/// <summary>
		/// Named by the KnownType attribute, so renaming it breaks the lookup.
		/// </summary>
		internal static IEnumerable<Type> GetDerivedTypes()
		{
			Type type = typeof(ExtendedPatternProperty);

			// Only loaded assemblies whose name contains "Quaneren" are scanned; an assembly not
			// yet loaded contributes no types.
			return AppDomain.CurrentDomain.GetAssemblies().Where(r => r.GetName().Name.Contains("Quaneren")).ToList().SelectMany(s => s.GetTypes()).Where(p => type.IsAssignableFrom(p) && p != type);
		}
	}
}
