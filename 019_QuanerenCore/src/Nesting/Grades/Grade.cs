using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Nesting.Grades
{
    /// <summary>
    /// Represents an immutable grade with a name, color, quality, and ID property.
    /// Highest quality defined as lower numbers, for example, grade "A" might have quality '1', grade "B" might have quality '2', and grade "E" might have quality of '-1'.
    /// </summary>
    [Serializable]
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = "http://quaneren.com/xml/")]
    [DebuggerDisplay("{Name}: {Quality}, ID: {Id}")]
    public class Grade
    {
        /// <summary>
        /// The ID of the grade.
        /// </summary>
        [DataMember(Name = "Id")] private readonly Guid _id;

        /// <summary>
        /// The Name of the Grade.  For example, a grade label would be "A".
        /// </summary>
        [DataMember(Name = "Name")] private readonly string _name;

        /// <summary>
        /// Ordering weight.
        /// </summary>
        [DataMember(Name = "Quality")] private readonly int _quality;

        /// <summary>
        /// The fill color related to the grade.
        /// </summary>
        [DataMember(Name = "FillColor")] private readonly HSLColor _color;

        /// <summary>
        /// Grade "A".
        /// </summary>
        public static readonly Grade AGrade = new Grade("A", 1, HSLColor.FromArgb(255, 0, 255, 255),
            Guid.Parse("0de393a2-dbe3-4c7f-bbc5-a367a0dd5938"));

        /// <summary>
        /// Grade "B".
        /// </summary>
        public static readonly Grade BGrade = new Grade("B", 2, HSLColor.FromArgb(255, 0, 0, 255),
            Guid.Parse("54c0955b-ca0a-4a07-b0ef-ed492e905e3f"));

        /// <summary>
        /// Grade "C".
        /// </summary>
        public static readonly Grade CGrade = new Grade("C", 3, HSLColor.FromArgb(255, 0, 255, 0),
            Guid.Parse("8a5e0f9b-0a85-423d-84cc-9c474c14d5f4"));

        /// <summary>
        /// Grade "D".
        /// </summary>
        public static readonly Grade DGrade = new Grade("D", 4, HSLColor.FromArgb(255, 255, 255, 0),
            Guid.Parse("89fbc0a9-9b29-4419-8871-d67f0c835560"));

        /// <summary>
        /// Grade "E".
        /// </summary>
        public static readonly Grade EGrade = new Grade("E", -1, HSLColor.FromArgb(255, 255, 0, 0),
            Guid.Parse("259fee28-0105-4f94-95b6-58ea51c76148"));
        
        /// <summary>
        /// Gets the individual grades stored in a static implementation
        /// </summary>
        public static IReadOnlyList<Grade> AvailableGrades
        {
            // Each call builds a new list, so callers cannot change the shared set, and the order
            // runs from A to E.
            get { return new List<Grade>() { AGrade, BGrade, CGrade, DGrade, EGrade }; }
        }

        /// <summary>
        /// Gets the list of available hide grades
        /// </summary>
        public static IReadOnlyList<Grade> AvailableHideGrades
        {
            // Grade A is left out of this list, so hide zones can be marked only B to E.
            get { return new List<Grade>() { BGrade, CGrade, DGrade, EGrade }; }
        }

        /// <summary>
        /// Gets the list of available pattern grades
        /// </summary>
        public static IReadOnlyList<Grade> AvailablePatternGrades
        {
            // Grade E is left out of this list because its quality is -1, which CanBeNested treats
            // as not nestable.
            get { return new List<Grade>() { AGrade, BGrade, CGrade, DGrade }; }
        }

        /// <summary>
        /// Constructor of the current class
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="quality">Quality</param>
        /// <param name="color">Color</param>
        /// <param name="id">ID</param>
        public Grade(string name, int quality, HSLColor color, Guid id)
        {
            // The fields are readonly and are also filled by DataContract deserialization, so
            // instances never change after they are built.
            _name = name;
            _quality = quality;
            _color = color;
            _id = id;
        }

        /// <summary>
        /// Gets the GUID of the current instance
        /// </summary>
        public Guid Id => _id;

        /// <summary>
        /// Gets the nesting name of the grade
        /// </summary>
        public string Name => _name;

        /// <summary>
        /// Gets the grade quality in the form of an integer. Negative numbers imply non-nestable grades.
        /// </summary>
        public int Quality => _quality;

        /// <summary>
        /// Gets a Boolean stating whether parts of this grade can be nested
        /// </summary>
        public bool CanBeNested => _quality > 0;

        /// <summary>
        /// Gets the color of this grade
        /// </summary>
        public HSLColor Color => _color;

        /// <summary>Determines whether the specified object is equal to the current object.</summary>
        /// <returns>true if the specified object  is equal to the current object; otherwise, false.</returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            // All four fields must match, so a grade with the same Id but another colour or name
            // counts as different.
            return obj is Grade && _quality == ((Grade)obj).Quality && _name == ((Grade)obj).Name &&
                   _id == ((Grade)obj).Id && _color == ((Grade)obj).Color;
        }

        /// <summary>Serves as a hash function for a particular type.</summary>
        /// <returns>A hash code for the current <see cref="T:System.Object"></see>.</returns>
        public override int GetHashCode()
        {
            // XOR of the four field hashes keeps equal grades hashing alike. A null _name throws
            // here.
            return _id.GetHashCode() ^ _quality.GetHashCode() ^ _name.GetHashCode() ^ _color.GetHashCode();
        }

        /// <summary>
        /// Equals operator
        /// </summary>
        /// <param name="obj1">Object 1</param>
        /// <param name="obj2">Object 2</param>
        /// <returns>True if the two object is equal, otherwise false.</returns>
        public static bool operator ==(Grade obj1, Grade obj2)
        {
            // Same reference, including both being null, counts as equal.
            if (ReferenceEquals(obj1, obj2))
            {
                return true;
            }

            // With exactly one side null the result is false; this stops a null reaching Equals.
            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
            {
                return false;
            }

            return obj1.Equals(obj2);
        }

        /// <summary>
        /// Does not equal operator
        /// </summary>
        /// <param name="obj1">Object 1</param>
        /// <param name="obj2">Object 2</param>
        /// <returns>True if the two object is not equal, otherwise false.</returns>
        public static bool operator !=(Grade obj1, Grade obj2)
        {
            // Defined through == so the two operators always give opposite answers.
            return !(obj1 == obj2);
        }
    }
}
