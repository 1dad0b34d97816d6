using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Nesting.Grades
{
    /// <summary>
    /// An extended pattern property associated to a pattern grade
    /// </summary>
    [Serializable]
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = "http://quaneren.com/xml/", Name = "PatternGradeProperty")]
    public class PatternGradeProperty : ExtendedPatternProperty
    {
        /// <summary>The grade of the current pattern property</summary>
        [DataMember(Name = "Grade")] private readonly Grade _grade;

        /// <summary>
        /// Constructor of the current class
        /// </summary>
        /// <param name="grade">Pattern grade property</param>
        public PatternGradeProperty(Grade grade) : base("Grade")
        {
            // A null grade is accepted here, but Clone and the comparer would then pass the null
            // on or throw.
            _grade = grade;
        }

        /// <summary>
        /// Gets the <see cref="Grade"/> of the extended property
        /// </summary>
        public Grade Grade => _grade;

        /// <summary>
        /// Clones the current extended pattern property ignoring its <see cref="ExtendedPatternProperty.Id"/>
        /// </summary>
        /// <returns>The cloned extended pattern property based on the current instance</returns>
        public override ExtendedPatternProperty Clone()
        {
            // A new instance is built from the same Grade reference, so the base class gives it a
            // fresh Id.
            return new PatternGradeProperty(_grade);
        }

        /// <summary>An equality comparer to compare pattern grades</summary>
        public sealed class GradeQualityPropertyEqualityComparer : IEqualityComparer<PatternGradeProperty>
        {
            /// <inheritdoc />
            public bool Equals(PatternGradeProperty x, PatternGradeProperty y)
            {
                // A null on either side is never equal, even when both are null, which departs
                // from the usual comparer rule.
                if (x == null || y == null)
                {
                    return false;
                }

                // Only Quality is compared, so two different grades that share a quality count as
                // equal under this comparer.
                return x.Grade.Quality == y.Grade.Quality;
            }

            /// <inheritdoc />
            public int GetHashCode(PatternGradeProperty obj)
            {
                // Hashing on Quality alone keeps it in step with Equals. A null obj or null Grade
                // throws here.
                return obj.Grade.Quality.GetHashCode();
            }
        }
    }
}
