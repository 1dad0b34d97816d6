/*
 * Holds the key/value pairs of one named INI section in insertion order and reads them back as
 * strings, booleans, integers, unsigned integers or doubles. The typed AddValue overloads format
 * numbers with the invariant culture so that TryGetValueAsDouble, which parses with invariant
 * format, can read them back. Each lookup scans the list linearly, duplicate keys are kept, and
 * the first match wins.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.IO
{
   [DebuggerDisplay("{DebuggerDisplay,nq}")]
   public class IniFileSection
   {
      /// <summary>
      /// A list rather than a dictionary keeps insertion order and allows repeated keys;
      /// TryGetValue returns the earliest entry for a key.
      /// </summary>
      private readonly List<KeyValuePair<string, string>> _values = new List<KeyValuePair<string, string>>();

      public IniFileSection(string name)
      {
         Name = name;
      }

      public string Name { get; }

      public IReadOnlyCollection<KeyValuePair<string, string>> Values => _values;

      public void AddValue(string key, string value)
      {
         _values.Add(new KeyValuePair<string, string>(key, value));
      }

      public void AddValue(string key, double value)
      {
         AddValue(key, value.ToString(CultureInfo.InvariantCulture));
      }

      public void AddValue(string key, int value)
      {
         AddValue(key, value.ToString(CultureInfo.InvariantCulture));
      }

      public void AddValue(string key, bool value)
      {
         // Written in lower case; TryGetValueAsBool accepts this along with "yes" and "1" in any
         // case.
         AddValue(key, value ? "true" : "false");
      }

      public bool TryGetValue(string key, out string value)
      {
         foreach (KeyValuePair<string, string> iniSectionValue in _values)
         {
            // Ordinal, case-sensitive comparison, so "Size" and "size" are different keys.
            if (iniSectionValue.Key == key)
            {
               value = iniSectionValue.Value;
               return true;
            }
         }

         value = null;

         return false;
      }

      public bool TryGetValueAsBool(string key, out bool value)
      {
         if (!TryGetValue(key, out string strValue))
         {
            value = false;
            return false;
         }

         // Any other stored text, such as "on" or "no", yields false while the method still
         // returns true, so the return value only reports that the key exists.
         value = strValue.Equals("true", System.StringComparison.OrdinalIgnoreCase) ||
            strValue.Equals("yes", System.StringComparison.OrdinalIgnoreCase) ||
            strValue.Equals("1", System.StringComparison.OrdinalIgnoreCase);

         return true;
      }

      public bool TryGetValueAsInt(string key, out int value)
      {
         if (!TryGetValue(key, out string strValue))
         {
            value = 0;
            return false;
         }

         // Decimal is tried first with the current culture; only if that fails is the text
         // reparsed as hexadecimal, so "10" gives 10, "ff" gives 255 and "0x1A" gives 26.
         if (int.TryParse(strValue, out value))
            return true;

         try
         {
            value = System.Convert.ToInt32(strValue, 16);
            return true;
         }
         catch
         {
            // value already holds 0 here, because the failed int.TryParse set it.
            return false;
         }
      }

      public bool TryGetValueAsUint(string key, out uint value)
      {
         if (!TryGetValue(key, out string strValue))
         {
            value = 0;
            return false;
         }

         // Same decimal-then-hexadecimal order as TryGetValueAsInt; "-1" fails both parses and
         // returns false.
         if (uint.TryParse(strValue, out value))
            return true;

         try
         {
            value = System.Convert.ToUInt32(strValue, 16);
            return true;
         }
         catch
         {
            return false;
         }
      }

      public bool TryGetValueAsDouble(string key, out double value)
      {
         if (TryGetValue(key, out string strValue))
            return DoubleExtensions.TryParse(strValue, NumberFormatInfo.InvariantInfo, out value);
         
         value = 0;
         return false;
      }
   }
}
