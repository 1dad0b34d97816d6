using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Templates.Engine.Controls;

namespace Templates.Engine
{
    /// <summary>
    /// Represents a serializable dictionary of <see cref="TemplatePoint"/> objects with
    /// a <see cref="Guid"/> key of point ids.
    /// </summary>
    [Serializable, Obfuscation(Exclude = true)]
    public class TemplatePointDictionary : Dictionary<Guid, TemplatePoint>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TemplatePointDictionary"/> with an empty point dictionary.
        /// </summary>
        public TemplatePointDictionary() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplatePointDictionary"/> with serialized data.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        protected TemplatePointDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplatePointDictionary"/> with the specified points.
        /// </summary>
        /// <param name="points">The template points.</param>
        public TemplatePointDictionary(IEnumerable<TemplatePoint> points)
        {
            // Each point is keyed by its own Id; a duplicate Id throws ArgumentException.
            this.AddRange(points);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplatePointDictionary"/> with the specified dictionary entries.
        /// </summary>
        /// <param name="entries">The dictionary entries.</param>
        public TemplatePointDictionary(IEnumerable<KeyValuePair<Guid, TemplatePoint>> entries)
        {
            this.AddRange(entries);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplatePointDictionary"/> point
        /// dictionary of the specified point dictionary.
        /// </summary>
        public TemplatePointDictionary(TemplatePointDictionary dict)
        {
            // A shallow copy: both dictionaries share the same TemplatePoint instances. Use
            // ClonePoints when the points themselves must be copied.
            foreach (var kvp in dict)
                Add(kvp);
        }

        /// <summary>
        /// Clones the value objects in the dictionary.
        /// </summary>
        public TemplatePointDictionary ClonePoints()
        {
            // Keys are rebuilt from each clone's Id, so clones must keep the Id of the point they
            // came from.
            return new TemplatePointDictionary(Values.Select(p => p.Clone()));
        }

        /// <summary>
        /// Determines whether the <see cref="TemplatePointDictionary"/> contains elements that match the conditions defined by the specified predicate.
        /// </summary>
        /// <param name="match">The delegate that defines the conditions of the elements to search for.</param>
        /// <returns>true if the <see cref="TemplatePointDictionary"/> contains one or more elements that match the conditions defined by the specified predicate; otherwise, false.</returns>
        public bool Exists(Predicate<TemplatePoint> match)
        {
            return Values.Any(p => match(p));
        }

        /// <summary>
        /// Searches a sequence for an element that matches the conditions defined by a specified predicate,
        /// and returns the point or a default value if no point is found; that is, if predicate is false.
        /// </summary>
        /// <param name="predicate">The delegate that defines the conditions of the element to search for.</param>
        public TemplatePoint Find(Func<TemplatePoint, bool> predicate)
        {
            return Values.FirstOrDefault(predicate);
        }

        /// <summary>
        /// Private so callers cannot add an entry whose key differs from the point's Id.
        /// </summary>
        private void Add(KeyValuePair<Guid, TemplatePoint> entry)
        {
            Add(entry.Key, entry.Value);
        }

        /// <summary>
        /// Adds the specified point to the dictionary.
        /// </summary>
        /// <param name="point">The point to add.</param>
        public void Add(TemplatePoint point)
        {
            Add(point.Id, point);
        }

        /// <summary>
        /// Adds the specified dictionary entries to the point dictionary.
        /// </summary>
        /// <param name="entries">The dictionary entries to add to the point dictionary.</param>
        public void AddRange(IEnumerable<KeyValuePair<Guid, TemplatePoint>> entries)
        {
            foreach (var kvp in entries)
            {
                Add(kvp);
            }
        }

        /// <summary>
        /// Adds the specified points to the point dictionary.
        /// </summary>
        /// <param name="points">The points to add to the point dictionary.</param>
        public void AddRange(IEnumerable<TemplatePoint> points)
        {
            foreach (var p in points)
                Add(p.Id, p);
        }

        /// <summary>
        /// Replaces an existing point in the dictionary with a new point.
        /// </summary>
        /// <param name="oldPointId">The old point id of the point to replace.</param>
        /// <param name="newPoint">The new <see cref="TemplatePoint"/> object to associate with the point id.</param>
        public void ReplacePoint(Guid oldPointId, TemplatePoint newPoint)
        {
            // The indexer adds the entry when oldPointId is missing. The key stays oldPointId even
            // if newPoint has a different Id.
            this[oldPointId] = newPoint;
        }

        /// <summary>
        /// Removes all the connection references to a point specified by its point id.
        /// </summary>
        /// <param name="point">The point id of the point to remove connection references.</param>
        public void RemoveUsages(Guid point)
        {
            // References are cleared from every point before the point itself is removed; a
            // missing id does nothing.
            foreach (var p in Values)
                p.ConnectedPoints.Remove(point);

            Remove(point);
        }

        /// <summary>
        /// Gets the points associated with the start of the specified <see cref="TwoPointControl"/> in the dictionary.
        /// </summary>
        /// <param name="c">The control containing the start point id.</param>
        /// <returns>The points associated with the start point id of the specified control.</returns>
        public IEnumerable<TemplatePoint> GetPointAtControlStart(TwoPointControl c)
        {
            // Yields at most one point, because keys are unique.
            return (from p in this where p.Key == c.StartPointId select p.Value);
        }

        /// <summary>
        /// Gets the points associated with the end of the specified <see cref="TwoPointControl"/> in the dictionary.
        /// </summary>
        /// <param name="c">The control containing the end point id.</param>
        /// <returns>The points associated with the end point id of the specified control.</returns>
        public IEnumerable<TemplatePoint> GetPointAtControlEnd(TwoPointControl c)
        {
            return (from p in this where p.Key == c.EndPointId select p.Value);
        }

        /// <summary>
        /// Gets the points associated with the endpoints of the specified <see cref="TwoPointControl"/> in the dictionary.
        /// </summary>
        /// <param name="c">The control containing the endpoint ids.</param>
        /// <returns>The points associated with the endpoints of the specified control.</returns>
        public IEnumerable<TemplatePoint> GetAllPointsAtControl(TwoPointControl c)
        {
            return (from p in this where p.Key == c.StartPointId || p.Key == c.EndPointId select p.Value);
        }
    }
}
