/*
 * Keeps a whole reply line, trimmed, instead of splitting it at a colon; blank lines are rejected,
 * and a later line replaces an earlier one.
 */
using System;

namespace Quaneren.Plotting.Info
{
    public sealed class QuerySinglePropertyResult : QueryResultBase
    {
        public string Result
        {
            get;
            private set;
        }

        public override bool ParseLine(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return false;
            this.Result = input.Trim();
            return true;
        }

        protected override bool ParseParameter(string parameter, string value)
        {
            return true;
        }
    }
}
