/*
 * Base for query results. ParseLine splits one "KEY: value" report line and hands both halves to
 * the subclass's ParseParameter, and the protected helpers turn value text into bool, float and
 * int.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace Quaneren.Plotting.Info
{
    [Serializable, Obfuscation( Exclude = true, Feature = "renaming")]
    public abstract class QueryResultBase
    {
        public virtual bool ParseLine(string input)
        {
            var returnValue = false;
            // Splits at the first colon, so "FIRMWARE: 4.43:b" gives key FIRMWARE and value
            // "4.43:b". A colon at position 0, or no colon at all, gives false without calling
            // ParseParameter.
            var colon = input.IndexOf(':');
            if (colon > 0)
            {
                var parameter = input.Substring(0, colon).Trim();
                var value = input.Substring(colon + 1).Trim();
                returnValue = ParseParameter(parameter, value);
            }
            return returnValue;
        }

        protected abstract bool ParseParameter(string parameter, string value);
        
        protected bool ParseBoolParam(string value)
        {
            // Only Yes or True, in any case, give true; "1" or any other text gives false.
            return (string.Equals(value, "Yes", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(value, "True", StringComparison.OrdinalIgnoreCase));
        }

        protected float ParseFloatParam(string value)
        {
            return float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat);
        }

        protected int ParseIntParam(string value)
        {
            // Yes/True and No/False map to 1 and 0 first. Anything else goes to int.Parse with the
            // invariant culture, which throws if the text is not an integer.
            if (string.Equals(value, "Yes", StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "True", StringComparison.OrdinalIgnoreCase))
            {
                return 1;
            }
            if (string.Equals(value, "No", StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "False", StringComparison.OrdinalIgnoreCase))
            {
                return 0;
            }
            return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
    }
}
