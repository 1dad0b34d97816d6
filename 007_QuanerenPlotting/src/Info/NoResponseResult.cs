/*
 * A query result that accepts nothing: both parsing hooks return false for every input.
 */
namespace Quaneren.Plotting.Info
{
    public sealed class NoResponseResult : QueryResultBase
    {
        public override bool ParseLine(string input)
        {
            return false;
        }

        protected override bool ParseParameter(string parameter, string value)
        {
            return false;
        }
    }
}
