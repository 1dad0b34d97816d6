/*
 * Material-name file tag that carries only FileTag's enabled flag and is enabled by default.
 * WithEnabled returns a new instance. EnabledElement links the inherited _enabled field to its
 * version-1 XML name with boolean reading.
 */
using System.Reflection;
using Quaneren.Core.Serialization;
namespace Workflow.Data.Configuration
{
    [Obfuscation(Exclude = true)]
    public class MaterialNameTag : FileTag
    {
        /// <summary>
        /// Default true agrees with the parameterless constructor, unlike the material-id and order
        /// tags.
        /// </summary>
        public static readonly AtomicElement<bool> EnabledElement =
            new AtomicElement<bool>(
                "_enabled",
                true,
                new AtomicVersion<bool>(1, TagXmlConstants.V0001.Enabled,
                    AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public MaterialNameTag() : base(true)
        {
        }

        public MaterialNameTag(bool enabled) : base(enabled)
        {
        }

        public override string Name
        {
            get { return Properties.Resources.MaterialName; }
        }

        public override FileTag WithEnabled(bool enabled)
        {
            return new MaterialNameTag(enabled);
        }
    }
}
