/*
 * Tool subclass fixed to the Reference process type. Its With methods return new copies that keep
 * the same Id, and its Name falls back to a localized default when the stored name is null or
 * empty.
 */
using Quaneren.Core.Mathematics;
using Quaneren.Core.Properties;
using Quaneren.Core.Serialization;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting
{
    [DataContract(Namespace = PlottingXmlConstants.DataContractNamespace)]
    [AtomicKnownBuilders(typeof(ReferenceToolXmlReader), typeof(ReferenceToolXmlBuilder))]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ReferenceTool : Tool
    {
        public static readonly HSLColor DefaultColor = new HSLColor(0, 0, 0.65, HSLColor.AlphaOpaque);

        /// <summary>
        /// Passing the empty name means Name reports the resource default until a real name is set.
        /// </summary>
        public ReferenceTool(System.Guid? id = null) : this(string.Empty, DefaultColor, null, id) { }

        /// <summary>
        /// A null id gives the tool a new one.
        /// </summary>
        public ReferenceTool(string name, HSLColor color, Tool remap, System.Guid? id)
            : base(id ?? IdDefault, ProcessType.Reference, name, color, remap) { }

        public override string Name
        {
            get
            {
                return !(string.IsNullOrEmpty(base.Name))
                    ? base.Name
                    : Resources.ReferenceToolDefaultName;
            }
        }

        public override Tool WithName(string name)
        {
            return new ReferenceTool(name, Color, Remap, Id);
        }
        public override Tool WithColor(HSLColor color)
        {
            // Passes the Name getter, not the stored value, so the copy of an unnamed tool stores
            // the resource default as its real name.
            return new ReferenceTool(Name, color, Remap, Id);
        }
        public override Tool WithRemap(Tool remap)
        {
            return new ReferenceTool(Name, Color, remap, Id);
        }
    }
}
