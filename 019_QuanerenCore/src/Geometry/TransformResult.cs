/*
 * Read-only value pairing a ContinuousGeometry with an IsExact flag; both are fixed at
 * construction, and a default instance holds false and null.
 */
namespace Quaneren.Core.Geometry
{
    public struct TransformResult
    {
        private readonly bool _isExact;
        private readonly ContinuousGeometry _result;

        public TransformResult(bool isExact, ContinuousGeometry result)
        {
            _isExact = isExact;
            _result = result;
        }

        public bool IsExact { get { return _isExact; } }
        public ContinuousGeometry Result { get { return _result; } }
    }
}
