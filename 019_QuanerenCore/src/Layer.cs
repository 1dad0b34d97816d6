using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using static Quaneren.Core.Serialization.AtomicBuilder;
using static Quaneren.Core.Serialization.AtomicReader;


namespace Quaneren.Core
{
	[DataContract(Namespace = "http://quaneren.com/xml", IsReference = true), KnownType("GetDerivedTypes"), Obfuscation(Exclude = true), Serializable]
	public class Layer 
	{
		#region Serialization

		public static readonly AtomicElement<Guid> IdElement = new AtomicElement<Guid>("_id", Guid.Empty, new AtomicVersion<Guid>(1, LayerXmlConstants.V0001.Id, ReadAsGuid, BuildAsIs));
		public static readonly string NameDefault = "";
		public static readonly AtomicElement<String> NameElement = new AtomicElement<String>("_name", NameDefault, new AtomicVersion<String>(1, LayerXmlConstants.V0001.Name, ReadAsString, BuildAsIs));

		/// <summary>
		/// Called by the data contract serializer through KnownType. It sees only types in
		/// assemblies already loaded whose name contains "Quaneren", and it leaves Layer itself
		/// out.
		/// </summary>
		internal static IEnumerable<Type> GetDerivedTypes()
		{
			var baseType = typeof(Layer);
			return AppDomain.CurrentDomain.GetAssemblies()
				.Where(r => r.GetName().Name.Contains("Quaneren"))
				.ToList()
				.SelectMany(s => s.GetTypes())
				.Where(p => baseType.IsAssignableFrom(p) && p != baseType);
		}
		#endregion

		[DataMember(Name = "Id", Order = 0)]
		private readonly Guid _id;

		[DataMember(Name = "Name", Order = 10)]
		private readonly string _name;

		public Guid Id => _id;

		public string Name => _name;

		/// <summary>
		/// Keeps the Id, so the renamed copy still equals this layer.
		/// </summary>
		public Layer WithName(string name)
		{
			return new Layer(_id, name);
		}


		/// <summary>
		/// Gets a fresh Id and an empty name.
		/// </summary>
		public Layer() : this("")
		{
		}

		public Layer(string name)
		{
			_id = Guid.NewGuid();
			_name = name;
		}

		private Layer(Guid id, string name)
		{
			_id = id;
			_name = name;
		}

		public override bool Equals(object obj)
		{
			var layer = obj as Layer;

			return this == layer;
		}

		/// <summary>
		/// Identity is the Id alone. The name plays no part, which matches GetHashCode.
		/// </summary>
		public bool Equals(Layer other)
		{
			return Id == other.Id;
		}

		#region Serialization

		public static readonly HSLColor DefaultLayerColor = new HSLColor(0, 0.5, 1, 1);

		/// <summary>
		/// Two layers with the same Id but different names are equal.
		/// </summary>
		public static bool operator ==(Layer obj1, Layer obj2)
		{
			// if the reference is the same, they are the same - this allows null to be
			// passed as an argument.
			if (ReferenceEquals(obj1, obj2))
			{
				return true;
			}

			// if one is null then they are unequal
			if (((object)obj1 == null) || ((object)obj2 == null))
			{
				return false;
			}

			return obj1.Equals(obj2);
		}

		public static bool operator !=(Layer ob1, Layer obj2)
		{
			return !(ob1 == obj2);
		}

		public override int GetHashCode()
		{
			return _id.GetHashCode();
		}

		public override string ToString()
		{
			return String.Format("{0} ({1})", _name, _id);
		}

		/// <summary>
		/// A fixed Id, so the default layer compares equal across every run and every deserialized
		/// copy.
		/// </summary>
		public static readonly Layer DefaultLayer = new Layer(Guid.Parse("CA9CB7B0-94D2-4711-98C5-51D0FACFFD29"), "DefaultLayer");

		#endregion
	}
}
