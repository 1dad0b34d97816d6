using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Nesting.Materials
{
    [DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    [KnownType("GetDerivedTypes")]
    [Obfuscation(Exclude = true)]
    public class MaterialCollection
    {

        /// <summary>
        /// Templates serialize before instances. Deserialization does not run the constructors, so
        /// the constructor's template check is not applied to loaded data.
        /// </summary>
        [DataMember(Name = "Templates", Order = 0)]
        private readonly MaterialTemplateCollection _templates;
        [DataMember(Name = "Instances", Order = 10)]
        private readonly MaterialInstanceCollection _instances;

        public MaterialCollection() : this(new MaterialTemplateCollection(), new MaterialInstanceCollection())
        {
        }

        public MaterialCollection(IEnumerable<MaterialTemplate> templates, IEnumerable<MaterialInstance> instances)
            : this(new MaterialTemplateCollection(templates), new MaterialInstanceCollection(instances))
        {

        }

        public MaterialCollection(MaterialTemplateCollection templates, MaterialInstanceCollection instances)
        {
            // Every instance's template must already be in the template list, compared with
            // List.Contains and so with Equals. An empty instance list always passes.
            if (instances.Any(instance => !templates.Contains(instance.Template)))
            {
                System.Diagnostics.Debugger.Break();
                throw new ArgumentException("instance found with an unknown template");
            }
            // Both lists are kept by reference, not copied, so later changes to the passed
            // collections show through.
            _templates = templates;
            _instances = instances;
        }

        internal static IEnumerable<Type> GetDerivedTypes()
        {
            Type type = typeof (MaterialCollection);
            // Supplies the data contract's known types: subclasses of this type in already loaded
            // assemblies whose name contains "Quaneren".
            return AppDomain.CurrentDomain.GetAssemblies().Where(r => r.GetName().Name.Contains("Quaneren"))
                .ToList().SelectMany(s => s.GetTypes())
                .Where(p => type.IsAssignableFrom(p) && p != type);
        }

        /// <summary>
        /// Access the list of templates
        /// </summary>
        public ReadOnlyCollection<MaterialTemplate> Templates => _templates.AsReadOnly();

        /// <summary>
        /// Access the list of instances
        /// </summary>
        public ReadOnlyCollection<MaterialInstance> Instances => _instances.AsReadOnly();

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        /// <summary>
        /// Create a copy of this collection with an additional template added
        /// </summary>
        public MaterialCollection WithTemplate(MaterialTemplate template)
        {
            return new MaterialCollection(Templates.Concat(new [] {template}), Instances);
        }

        /// <summary>
        /// Create a copy of this collection with an additional instance added
        /// </summary>
        public MaterialCollection WithInstance(MaterialInstance instance)
        {
            // Throws ArgumentException if the instance's template is not already in Templates.
            return new MaterialCollection(Templates, Instances.Concat(new [] { instance })); 
        }

        /// <summary>
        /// Create a copy of this collection with the provided instance replacing the specified instance
        /// </summary>
        public MaterialCollection WithUpdatedInstance(MaterialInstance oldInstance, MaterialInstance newInstance)
        {
            // Matches by reference, so an equal but distinct instance stays in place. Every
            // occurrence of oldInstance is replaced.
            return new MaterialCollection(Templates, Instances.Select(i => (object)i == (object)oldInstance ? newInstance : i));
        }

        /// <summary>
        /// Create a copy of this collection with the provided template replacing the specified template. Also requires new instances be provided
        /// </summary>
        public MaterialCollection WithUpdatedTemplate(MaterialTemplate oldTemplate, MaterialTemplate newTemplate,
            IEnumerable<MaterialInstance> newInstances)
        {
            // newInstances must refer only to the resulting templates. An instance still using a
            // template that is no longer listed makes the constructor throw.
            return new MaterialCollection(Templates.Select(t => (object)t == (object)oldTemplate ? newTemplate : t),
                newInstances);
        }

        /// <summary>
        /// Create a copy of this collection without the specified instances
        /// </summary>
        public MaterialCollection WithoutInstances(IEnumerable<MaterialInstance> instances)
        {
            // Except also drops duplicates: removing [b] from [a, a, b] leaves [a].
            return new MaterialCollection(Templates, Instances.Except(instances));
        }

    }

    public class MaterialInstanceCollection : List<MaterialInstance>
    {
        public MaterialInstanceCollection()
        {
        }

        public MaterialInstanceCollection(IEnumerable<MaterialInstance> collection) : base(collection)
        {
        }

        public MaterialInstanceCollection(List<MaterialInstance> collection) : base(collection)
        {
        }
    }

    /// <summary>
    /// Two instances are equal when their templates compare equal with ==. A null template hashes
    /// to 0.
    /// </summary>
    class MaterialInstanceTemplateComparer : IEqualityComparer<MaterialInstance>
    {
        public bool Equals(MaterialInstance x, MaterialInstance y)
        {
            if ((object)x == (object)y)
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.Template == y.Template;
        }

        public int GetHashCode(MaterialInstance obj)
        {
            return obj.Template != null ? obj.Template.GetHashCode() : 0;
        }
    }

    public class MaterialTemplateCollection : List<MaterialTemplate>
    {
        public MaterialTemplateCollection()
        {
        }

        public MaterialTemplateCollection(IEnumerable<MaterialTemplate> collection) : base(collection)
        {
        }

        public MaterialTemplateCollection(List<MaterialTemplate> collection) : base(collection)
        {
        }
    }
}
