/*
 * Wraps an entity collection with the rotation of its original transform, and applies further
 * transforms either in place or by replacing the collection.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Vision.ImageProcessing
{
    public class TransformedEntityCollection
    {
        public TransformedEntityCollection(EntityCollection entities, double originalTransformRotation = 0d)
        {
            Entities = entities;
            OriginalTransformRotation = originalTransformRotation;
        }

        public EntityCollection Entities { get; private set; }

        public double OriginalTransformRotation { get; }

        public void TransformEntities(Transform2d transform, bool mutateEntities = false)
        {
            // Mutating changes the existing entity objects; otherwise Entities is swapped for a
            // new collection built from the transformed copies.
            if(mutateEntities)
            {
                Entities.ForEach(e => e.Transform(transform));
            }
            else
            {
                Entities = new EntityCollection(Entities.GetTransformedEntities(transform));
            }
        }

        public TransformedEntityCollection Clone()
        {
            // The clone has its own EntityCollection, so a non-mutating transform on one instance
            // replaces only that instance's Entities.
            return new TransformedEntityCollection(new EntityCollection(Entities), OriginalTransformRotation);
        }
    }
}
