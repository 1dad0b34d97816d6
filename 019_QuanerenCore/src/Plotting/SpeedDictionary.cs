/*
 * Declares three maps keyed by MaterialTemplate, whose collection data contracts set the element
 * names used in serialization. The speed map is an ordinary mutable Dictionary. The two spacing
 * maps wrap a dictionary read-only but add a public Add that writes into it.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting
{
	/// <summary>
	/// Maps <see cref="MaterialTemplate"/>s to <see cref="PositiveDouble"/> speeds
	/// </summary>
	[CollectionDataContract(Namespace = PlottingConstants.PlottingNamespace, ItemName = "MaxSpeed", KeyName = "Material", ValueName = "Speed")]
	public class MaxSpeedDictionary : Dictionary<MaterialTemplate, PositiveDouble>
	{
		public MaxSpeedDictionary()
		{ }
		/// <summary>
		/// Copies the entries into a new table, so later changes to the source are not seen here.
		/// </summary>
		public MaxSpeedDictionary(Dictionary<MaterialTemplate, PositiveDouble> dictionary)
			: base(dictionary)
		{ }
		public MaxSpeedDictionary(MaxSpeedDictionary dictionary)
			: base(dictionary)
		{ }
	}

	/// <summary>
	/// Maps <see cref="MaterialTemplate"/>s to <see cref="NonnegativeDouble"/> values
	/// </summary>
	[CollectionDataContract(Namespace = PlottingConstants.PlottingNamespace, ItemName = "EdgeSpacing", KeyName = "Material", ValueName = "Spacing")]
	public class EdgeSpacingDictionary : ReadOnlyDictionary<MaterialTemplate, NonnegativeDouble>
	{
		public EdgeSpacingDictionary() : base(new Dictionary<MaterialTemplate, NonnegativeDouble>())
		{ }
		public void Add(MaterialTemplate key, NonnegativeDouble value)
		{
			// Writes through to the wrapped dictionary. With the default constructor's Dictionary,
			// a duplicate key throws ArgumentException, and IDictionary.Add on this instance still
			// throws NotSupportedException.
			this.Dictionary.Add(key, value);
		}
		/// <summary>
		/// Wraps the given dictionary rather than copying it, so Add writes into the caller's map.
		/// </summary>
		public EdgeSpacingDictionary(IDictionary<MaterialTemplate, NonnegativeDouble> dictionary)
			: base(dictionary)
		{ }
	}

	/// <summary>
	/// Maps <see cref="MaterialTemplate"/>s to <see cref="NonnegativeDouble"/> values
	/// </summary>
	[CollectionDataContract(Namespace = PlottingConstants.PlottingNamespace, ItemName = "CopySpacing", KeyName = "Material", ValueName = "Spacing")]
	public class CopySpacingDictionary : ReadOnlyDictionary<MaterialTemplate, NonnegativeDouble>
	{
		public CopySpacingDictionary() : base(new Dictionary<MaterialTemplate, NonnegativeDouble>())
		{ }
		public void Add(MaterialTemplate key, NonnegativeDouble value)
		{
			// Writes through to the wrapped dictionary, as EdgeSpacingDictionary.Add does.
			this.Dictionary.Add(key, value);
		}
		/// <summary>
		/// Wraps the given dictionary rather than copying it, so later Add calls change the
		/// caller's map.
		/// </summary>
		public CopySpacingDictionary(IDictionary<MaterialTemplate, NonnegativeDouble> dictionary)
			: base(dictionary)
		{ }
	}
}
