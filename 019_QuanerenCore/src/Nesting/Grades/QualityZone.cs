using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Core.Nesting.Grades
{
    /// <summary>
    /// <see cref="IPerimeterProvider">IPerimeterProvider</see> that defines areas that cannot be nested onto by designating
    /// grade regions.
    /// </summary>
    [Serializable]
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = "http://quaneren.com/xml/")]
    public class QualityZone : IPerimeterProvider
    {
        /// <summary>
        /// The grade of the quality zone.
        /// </summary>
        [DataMember(Name = "Grade")] private Grade _grade;

        /// <summary>
        /// The polyline perimeter of the zone.
        /// </summary>
        [DataMember(Name = "Perimeter")] private Poly2d _perimeter;

        /// <summary>
        /// Initializes the gradezone with the provided grade and perimeter.
        /// </summary>
        /// <param name="grade">The grade of the grade zone.</param>
        /// <param name="perimeter">The perimeter of the grade zone.</param>
        public QualityZone(Grade grade, Poly2d perimeter)
        {
            // Both values are stored as given; the fields are not readonly so DataContract can
            // fill them when deserializing.
            _grade = grade;
            _perimeter = perimeter;
        }

        /// <summary>
        /// The grade of the quality zone.
        /// </summary>
        public Grade Grade => _grade;

        /// <summary>
        /// The polyline perimeter of the zone.
        /// </summary>
        public Poly2d Perimeter => _perimeter;

        /// <summary>
        /// Gets the type of perimeter the current provider provides
        /// </summary>
        public PerimeterType PerimeterType => PerimeterType.Derived;

        /// <summary>
        /// Gets a new <see cref="PerimeterOptions"/> with enhanced nest access
        /// </summary>
        public PerimeterOptions PerimeterOptions => new PerimeterOptions(true);

        /// <summary>
        /// Gets the nesting perimeter
        /// </summary>
        /// <returns>Returns the nesting perimeter</returns>
        public Poly2d GetNestingPerimeter()
        {
            // The stored polyline itself is returned, not a copy, so changes made by a caller
            // reach this zone.
            return _perimeter;
        }
        
        /// <summary>
        /// Gets the <see cref="PerimeterResult">PerimeterResult</see> of this <see cref="IPerimeterProvider">IPerimeterProvider</see>.
        /// </summary>
        /// <returns>A <see cref="PerimeterResult">PerimeterResult</see> of this <see cref="IPerimeterProvider">IPerimeterProvider</see>.</returns>
        public PerimeterResult GetPerimeterResult()
        {
            // The zone is wrapped as a single closed outline on the default layer, with no layers,
            // seam or dynamic entities attached.
            var outerPerimeter = new PolyEntity(Layer.DefaultLayer, new List<Layer>().AsReadOnly(), _perimeter, Seam.EmptySeam, new List<DynamicEntity>().AsReadOnly());
            // The result has exactly one outer perimeter and no inner entities.
            return new PerimeterResult(new List<ContinuousEntity>() { outerPerimeter }.AsReadOnly(), new List<Entity>().AsReadOnly());
        }
    }
}
