using System;
using System.Runtime.Serialization;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Properties;
using Quaneren.Core.Serialization;
using Point = System.Drawing.Point;

namespace Quaneren.Core.Plotting
{
	/// <summary>
	/// Type of tool used to make hole punches.
	/// </summary>
	[DataContract(Namespace = PlottingConstants.PlottingNamespace)]
	[AtomicKnownBuilders(typeof(PunchToolXmlReader), typeof(PunchToolXmlBuilder))]
	[System.Reflection.Obfuscation(Exclude = true)]
	public partial class PunchTool : Tool
	{
		/// <summary>
		/// Default punch tool color
		/// </summary>
		public static readonly HSLColor DefaultColor = new HSLColor(0.06, 0.5, 0.5, 1.0);

		/// <summary>
		/// The number of times to strike the drill.
		/// </summary>
		public static readonly int RevolutionsDefault = 1;

		/// <summary>
		/// Element that represents the serialization logic for the <see cref="PunchTool.Revolutions" /> property.
		/// </summary>
		public static readonly AtomicElement<int> RevolutionsElement = new AtomicElement<int>(
			"_revolutions",
			RevolutionsDefault,
			new[]
			{
				new AtomicVersion<int>(1, PunchToolXmlConstants.V0001.Revolutions,
					AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs<int>)
			});

		/// <summary>
		/// Serialized property
		/// </summary>
		[DataMember(Name = "Revolutions")]
		private int _revolutions;

		/// <summary>
		/// Construct a new and empty instance
		/// </summary>
		public PunchTool(Guid? id = null)
			: this(String.Empty, DefaultColor, RevolutionsDefault, null, ToolMountConstraint.Any, id)
		{
		}
		/// <summary>
		/// Construct a new and empty instance
		/// </summary>
		/// <param name="name">Tool name</param>
		public PunchTool(String name)
			: this(name, DefaultColor, RevolutionsDefault)
		{
		}

		/// <summary>
		/// Construct a new and empty instance
		/// </summary>
		/// <param name="id">The Tool's Id.</param>
		public PunchTool(Guid id, ToolMountConstraint toolMountConstraint)
			: this(null, DefaultColor, RevolutionsDefault, null, toolMountConstraint, id)
		{
		}

		/// <summary>
		/// Construct a new instance; a null id gives the tool a new one.
		/// </summary>
		public PunchTool(String name, HSLColor color, int revolutions, Tool remap = null,
			ToolMountConstraint toolMountConstraint = ToolMountConstraint.Any, Guid? id = null)
			: base(id ?? IdDefault, ProcessType.Punch, name, color, remap, toolMountConstraint)
		{
			_revolutions = revolutions;
		}

		/// <summary>
		/// Specifies a descriptive name for this tool.
		/// </summary>
		public override String Name
		{
			get
			{
				// A null or empty stored name displays as the localized default. The Guid
				// constructor passes null on purpose to get this.
				if (!String.IsNullOrEmpty(base.Name)) return base.Name;
				return Resources.PunchToolDefaultName;
			}
		}

		/// <summary>
		/// Number of revolutions
		/// </summary>
		public int Revolutions => _revolutions;

	    [OnDeserializing]
	    public void OnDeserializing(StreamingContext c)
	    {
		    // Constructors are skipped during deserialization, so this sets the default before
		    // members are read; data without a Revolutions element keeps 1 instead of 0.
		    _revolutions = RevolutionsDefault;
	    }

	    public override Tool WithName(string name)
	    {
		    // Id is passed through so the renamed copy keeps its identity.
		    return new PunchTool(name, Color, Revolutions, Remap, ToolMountConstraint, id: Id);
	    }

		public override Tool WithColor(HSLColor color)
	    {
		    return new PunchTool(Name, color, Revolutions, Remap, ToolMountConstraint, id: Id);
	    }

		public override Tool WithRemap(Tool remap)
	    {
		    return new PunchTool(Name, Color, Revolutions, remap, ToolMountConstraint, id: Id);
	    }
	}
}
