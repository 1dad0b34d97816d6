/*
 * Defines the serializable base for a piece of material: each instance ties one MaterialTemplate
 * to its own collection of flaws, and reads copy and edge spacing through that template.
 * Subclasses supply the shape through GetPerimeter, which GetBounds turns into a bounding
 * rectangle. WithTemplate, WithFlaws and Clone are declared for subclasses to return changed
 * copies. The static GetDerivedTypes hook lets the data contract serializer find every subclass
 * when it reads saved data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Core.Nesting.Materials
{
    /// <summary>
    /// IsReference keeps object identity in serialized data, so an instance referenced from several
    /// places is written once and read back as one object.
    /// </summary>
    [DataContract(Namespace = "http://quaneren.com/xml/nesting", IsReference = true)]
    [KnownType("GetDerivedTypes")]
    [ObfuscationAttribute(Exclude = true)]
    public abstract class MaterialInstance : IRectangularBoundsProvider
    {
        [DataMember(Name = "MaterialTemplate")]
        private MaterialTemplate _materialTemplate;

        [DataMember(Name = "Flaws")]
        protected readonly FlawCollection _flaws = new FlawCollection();

        /// <summary>
        /// A null template throws ArgumentNullException after Debugger.Break is called, and a null
        /// flaws sequence is taken as no flaws. Each given flaw is added to this instance's own
        /// collection, so later changes to the caller's sequence do not reach it.
        /// </summary>
        public MaterialInstance(MaterialTemplate template, IEnumerable<Flaw> flaws)
        {
            if (template == null)
            {
                System.Diagnostics.Debugger.Break();
                throw new ArgumentNullException("template");
            }

            if (flaws != null)
            {
                foreach (var flaw in flaws)
                {
                    _flaws.Add(flaw);
                }
            }

            _materialTemplate = template;
        }

        /// <summary>
        /// Returns every type in loaded assemblies whose name contains "Quaneren" that is
        /// assignable to MaterialInstance, excluding MaterialInstance itself. Abstract subclasses
        /// are included too.
        /// </summary>
        internal static IEnumerable<Type> GetDerivedTypes()
        {
            var types = typeof(MaterialInstance);
            return AppDomain.CurrentDomain.GetAssemblies()
                    .Where(r => r.GetName().Name.Contains("Quaneren")).ToList()
                    .SelectMany(s => s.GetTypes())
                    .Where(p => types.IsAssignableFrom(p) && p != types);
        }

        public MaterialTemplate Template
        {
            get
            {
                return _materialTemplate;
            }
        }

        public NonnegativeDouble CopySpacing
        {
            get
            {
                return _materialTemplate.CopySpacing;
            }
        }

        public NonnegativeDouble EdgeSpacing
        {
            get
            {
                return _materialTemplate.EdgeSpacing;
            }
        }

        public ReadOnlyCollection<Flaw> Flaws
        {
            get { return _flaws.AsReadOnly(); }
        }

        /// <summary>
        /// Responsible for creating a new <see cref="MaterialInstance"/> with the specified <see cref="MaterialTemplate"/>.
        /// </summary>
        public abstract MaterialInstance WithTemplate(MaterialTemplate template);

        /// <summary>
        /// Responsible for creating a new <see cref="MaterialInstance"/> with the specified set of <see cref="Flaw"/>.
        /// </summary>
        /// <param name="flaws">The flaws to apply.</param>
        public abstract MaterialInstance WithFlaws(FlawCollection flaws);

        /// <summary>
        /// Return a clone of this <see cref="MaterialInstance"/>.
        /// </summary>
        public abstract MaterialInstance Clone();

        /// <summary>
        /// Returns the perimeter for this <see cref="MaterialInstance"/>.
        /// </summary>
        /// <returns>Returns an <see cref="IEnumerable{T}"/> of <see cref="Point2d"/>.</returns>
        public abstract IEnumerable<Point2d> GetPerimeter();

        public RectangularBounds GetBounds()
        {
            return new RectangularBounds(GetPerimeter());
        }
    }
}
