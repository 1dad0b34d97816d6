extern alias CurrentCore;

namespace Quaneren.Mathematics
{
    /// <summary>
    /// The old generation's transform is the current Core's Transform2d; this type only lets it be
    /// handed to the old curves and entities as the old ITransform2d, whose members it already has.
    /// </summary>
    public class Transform2d : CurrentCore::Quaneren.Core.Geometry.Transform2d, ITransform2d
    {
        public Transform2d()
        {
        }

        public Transform2d(ITransform2d tm)
        {
            Data = tm.Data;
        }

        /// <summary>A copy that the holder of this transform cannot change.</summary>
        public new ITransform2d AsReadOnly()
        {
            return new Transform2d(this);
        }
    }
}
