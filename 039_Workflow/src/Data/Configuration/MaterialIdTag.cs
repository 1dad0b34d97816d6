/*
 * Material-id file tag that carries only FileTag's enabled flag and is disabled by default.
 * WithEnabled returns a new instance. EnabledElement links the inherited _enabled field to its
 * version-1 XML name with boolean reading.
 */
using System.Reflection;
using Quaneren.Core.Serialization;
namespace Workflow.Data.Configuration
{
    [Obfuscation(Exclude = true)]
    public class MaterialIdTag : FileTag
    {
        /// <summary>
        /// Default false agrees with the parameterless constructor, unlike the date and
        /// material-name tags.
        /// </summary>
        public static readonly AtomicElement<bool> EnabledElement =
            new AtomicElement<bool>(
                "_enabled",
                false,
                new AtomicVersion<bool>(1, TagXmlConstants.V0001.Enabled,
                    AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public MaterialIdTag() : base(false)
        {
        }

        public MaterialIdTag(bool enabled) : base(enabled)
        {
        }

        public override string Name
        {
            get { return Properties.Resources.MaterialId; }
        }

        public override FileTag WithEnabled(bool enabled)
        {
            return new MaterialIdTag(enabled);
        }
    }
}
