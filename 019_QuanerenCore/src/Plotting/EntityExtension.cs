using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting
{
	/// <summary>
	/// This is an immutable pair of start and end values with value equality.
	/// </summary>
	[DataContract(Namespace = PlottingConstants.PlottingNamespace)]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class EntityExtension
	{
		[DataMember(Name = "Start")]
		private readonly double _start;
		public double Start => _start;

		[DataMember(Name = "End")]
		private readonly double _end;
		public double End => _end;

		public EntityExtension(double start, double end)
		{
			_start = start;
			_end = end;
		}

		/// <summary>
		/// Implements the Equality operator.
		/// </summary>
		/// <param name="obj1">The first object to compare.</param>
		/// <param name="obj2">The second object to compare.</param>
		/// <returns><c>true</c>, if the two objects were equal, <c>false</c> if the objects are not equal.</returns>
		public static bool operator ==(EntityExtension obj1, EntityExtension obj2)
		{
			// This also covers two nulls, which compare equal.
			if (ReferenceEquals(obj1, obj2)) return true;
			if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null)) return false;

			return obj1.Equals(obj2);
		}

		/// <summary>
		/// Implements the Not Equality operator.
		/// </summary>
		/// <param name="obj1">The first object to compare.</param>
		/// <param name="obj2">The second object to compare.</param>
		/// <returns><c>true</c>, if the two objects were not equal, <c>false</c> if the objects are equal.</returns>
		public static bool operator !=(EntityExtension obj1, EntityExtension obj2)
		{
			return !(obj1 == obj2);
		}

		/// <seealso cref="object.Equals(object)"/>
		public override bool Equals(object obj)
		{
			var e = obj as EntityExtension;
			// The cast to object avoids calling the overloaded == and recursing.
			if ((object)e != null)
				return Equals(e);
			return false;
		}

		/// <summary>
		/// Compares two <see cref="EntityExtension"/> objects for equality.
		/// </summary>
		/// <param name="other">The object to compare with.</param>
		/// <returns><c>true</c>, if the two objects are equal, <c>false</c> if the two objects are not equal</returns>
		protected bool Equals(EntityExtension other)
		{
			// double.Equals treats NaN as equal to NaN, so two extensions holding NaN compare
			// equal.
			return _start.Equals(other._start) && _end.Equals(other._end);
		}

		/// <seealso cref="object.GetHashCode"/>
		public override int GetHashCode()
		{
			unchecked
			{
				// This combines the hashes with 397 so equal pairs hash alike and swapped start
				// and end values usually differ; unchecked lets the multiplication wrap.
				return (_start.GetHashCode()*397) ^ _end.GetHashCode();
			}
		}
	}
}
