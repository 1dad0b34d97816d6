/*
 * Order-number file tag that carries only FileTag's enabled flag and is disabled by default.
 * WithEnabled returns a new instance, and EnabledElement links the inherited _enabled field to its
 * version-1 XML name.
 */
using System.Reflection;
using Quaneren.Core.Serialization;
namespace Workflow.Data.Configuration
{
    [Obfuscation(Exclude = true)]
    public class OrderTag : FileTag
    {
        /// <summary>
        /// Default false agrees with the parameterless constructor.
        /// </summary>
        public static readonly AtomicElement<bool> EnabledElement =
            new AtomicElement<bool>(
                "_enabled",
                false,
                new AtomicVersion<bool>(1, TagXmlConstants.V0001.Enabled,
                    AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public OrderTag() : base(false)
        {
        }

        public OrderTag(bool enabled) : base(enabled)
        {
        }

        public override string Name
        {
            get { return Properties.Resources.OrderNumbers; }
        }

        public override FileTag WithEnabled(bool enabled)
        {
            return new OrderTag(enabled);
        }
    }
}
