using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Quaneren.Core
{
    /// <summary>
    /// This comparer can compare two objects which ultimately are strings ignoring case.
    /// For objects the sort member path must be supplied in order to access the memeber variable
    /// that is the string.
    /// </summary>
    public class NaturalSortComparer : System.Collections.IComparer, IComparer<string>
    {
        /// <summary>
        /// The token type values also set the ordering: at the same position, other &lt; digits
        /// &lt; letters, and an ended string (None) sorts first.
        /// </summary>
        const byte TokenNone = 0;
        const byte TokenOther = 1;
        const byte TokenDigits = 2;
        const byte TokenLetters = 3;
        private readonly string _sortMemberPath;
        private readonly ListSortDirection? _direction;
        
        public NaturalSortComparer() {}

        public int Compare(string x, string y)
        {
            return NaturalCompare(x, y);
        }

        /// <summary>
        /// The sort order to use for the comparison
        /// </summary>
        /// <param name="sortMemberPath">The data member that should be used in the comparison for strings</param>
        /// <param name="direction">Ascending/Decending</param>
        public NaturalSortComparer(string sortMemberPath, ListSortDirection? direction)
        {
            _sortMemberPath = sortMemberPath;
            _direction = direction;
        }

        public int Compare(object x, object y)
        {
            // Nulls sort before any non-null object, regardless of the sort direction.
            if (x == y) return 0;

            if (x == null)
                return -1;

            if (y == null)
                return 1;

            // Before we call our recursive method that does the actual work, we need to handle
            // possibly null values in the sort fields. This use case occurs if we are binding to
            // a POCO.
            var xValue = GetPropertyValue(x, _sortMemberPath) ?? string.Empty;
            var yValue = GetPropertyValue(y, _sortMemberPath) ?? string.Empty;

            // A missing or null property compares as an empty string, so it sorts first when
            // ascending.
            int cmp = NaturalCompare(xValue.ToString(), yValue.ToString());

            //
            // Check the sortorder: for Ascending the result is kept, 
            // for any other direction the result will be reversed 
            //
            return (_direction == ListSortDirection.Ascending) ? cmp : -cmp;
        }

        private object GetPropertyValue(object obj, string path)
        {
            // The path is followed one dotted segment at a time; a null value or a missing
            // property at any step gives null. A null path throws.
            foreach (var property in path.Split('.'))
            {
                if (obj == null)
                    return null;

                var type = obj.GetType();
                var info = type.GetProperty(property);
                if (info == null)
                    return null;
                obj = info.GetValue(obj);
            }

            //
            // Return the Value from the Property passed as Arguments. 
            //
            return obj;
        }

        // Strings are compared based on each character in sequence.
        // - Characters that represent alphabetic character are higher than all others (the Unicode code points are sequential)
        // - A number is compared based on the full number value, not a character by character comparison.
        // For the example, Task10 and Task2 from the example above, it will compare Task vs Task to see that they are the same.
        // Because Task is lower than other character types, now it must try to compare Task10 vs Task2. Next, it will try to 
        // compare by character type, and it will see that both strings have numeric values at the same position. This will cause
        // the algorithm to try and compare 10 vs 2 and it will see that 2 is lower than 10. Since it has returned a value, the
        // comparison has completed and it will return that Task2 is lower than Task10.
        protected int NaturalCompare(string str1, string str2)
        {
            // Handle easy cases
            if (str1 == str2) return 0;
            // A null string sorts before any other string.
            if (str1 == null) return -1;
            if (str2 == null) return 1;

            int left1 = str1.Length;
            int left2 = str2.Length;

            int index1 = 0;
            int index2 = 0;

            while (true)
            {
                byte type1 = TokenNone, type2 = TokenNone;
                int loop1 = index1, loop2 = index2;

                // Extract the next token from from string 1.  If the token did not change,
                // continue to append the text until the next token is found.
                while (loop1 < left1)
                {
                    byte newType = GetTokenFromChar(str1[loop1]);
                    if (type1 == TokenNone)
                    {
                        type1 = newType;
                    }
                    else if (type1 != newType)
                    {
                        break;
                    }

                    ++loop1;
                }

                // Extract the next token from from string 2.  If the token did not change,
                // continue to append the text until the next token is found.
                while (loop2 < left2)
                {
                    byte newType = GetTokenFromChar(str2[loop2]);
                    if (type2 == TokenNone)
                    {
                        type2 = newType;
                    }
                    else if (type2 != newType)
                    {
                        break;
                    }

                    ++loop2;
                }

                // When the token types differ, the type order decides the result, so "a" sorts
                // after "1" and "1" sorts after "-".
                int compareValue = type1.CompareTo(type2);
                if (compareValue != 0)
                    return compareValue;

                // Both strings ran out at the same token, so they are equal.
                if (type1 == TokenNone)
                    return 0;

                // Get the lengths of these tokens
                int length1 = loop1 - index1;
                int length2 = loop2 - index2;

                // If they are both numbers, we have to do a char-by-char comparison from right to left.
                if (type1 == TokenDigits)
                {
                    // The digits are put to the right hand side of the string for comparison
                    int maxLength = Math.Max(length1, length2);

                    // Shorter numbers are padded with leading zeros; for example "7" compared with
                    // "12" is compared as "07" against "12".
                    int leftIdx = maxLength - length1;
                    int rightIdx = maxLength - length2;

                    // Iterate over the position of each digit.
                    for (int i = 0; i < maxLength; ++i)
                    {
                        // if we have digits at that position
                        char c1 = (i < leftIdx) ? '0' : str1[index1 + i - leftIdx];
                        char c2 = (i < rightIdx) ? '0' : str2[index2 + i - rightIdx];

                        if (c1 >= '0' && c1 <= '9' && c2 >= '0' && c2 <= '9')
                        {
                            // Let's do the fast comparison for the ASCII digit numbers representations because does not cost.
                            int char1CompToChar2 = c1.CompareTo(c2);
                            if (char1CompToChar2 != 0)
                                return char1CompToChar2;
                        }
                        else
                        {
                            // Let's calculate digits value for any non ASCII digit and also for any ASCII digit combinations 
                            double numericDigit1Value = char.GetNumericValue(c1);
                            double numericDigit2Value = char.GetNumericValue(c2);

                            var compareDigitValue = numericDigit1Value.CompareTo(numericDigit2Value);
                            if (compareDigitValue != 0)
                                return compareDigitValue;

                            // Both digit values are equal, so do the comparison as the for sure, to catch combinations like '١1' == '1١' == 101
                            int char1CompToChar2 = c1.CompareTo(c2);
                            if (char1CompToChar2 != 0)
                                return char1CompToChar2;
                        }
                    }

                    // Everything matches but one set of digits could be longer than the other (274 and 2740)
                    int lengthCompare = leftIdx.CompareTo(rightIdx);
                    // Equal values with different lengths: the number with more leading zeros
                    // sorts later, so "7" comes before "007".
                    if (lengthCompare != 0)
                        return lengthCompare;
                }
                else
                {
                    // If the strings have different lengths, chop them off or it will break the comparison.
                    // Just move 'size' characters up the to the difference index between the two strings. 
                    if (length1 < length2)
                    {
                        length2 = length1;
                        loop2 = index2 + length2;
                    }
                    else if (length2 < length1)
                    {
                        length1 = length2;
                        loop1 = index1 + length1;
                    }

                    // Use case-insensitive ordinal comparison for textual data as sorted by the file system.
                    int textComparison = string.Compare(str1, index1, str2, index2, length1, StringComparison.OrdinalIgnoreCase);

                    // If the text is different, we are done.
                    if (textComparison != 0)
                        return textComparison;
                }

                // Both tokens matched.  Move on to the next group.
                index1 = loop1;
                index2 = loop2;
            }
        }

        /// <summary>
        /// Tokenize so we only compare like characters.
        /// </summary>
        /// <returns>TokenOther, TokenDigits or TokenLetters.</returns>
        static byte GetTokenFromChar(char c)
        {
            // ASCII characters are tested before the Unicode checks, so ASCII punctuation is
            // always treated as Other.
            if (c >= 'a' && c <= 'z')
            {
                return TokenLetters;
            }

            if (c >= 'a' && c < 128)
            {
                return TokenOther;
            }

            if (c >= 'a' && char.IsLetter(c))
            {
                return TokenLetters;
            }

            if (c >= 'a' && char.IsDigit(c))
            {
                return TokenDigits;
            }

            if (c >= 'a')
            {
                return TokenOther;
            }

            if (c >= 'A' && c <= 'Z')
            {
                return TokenLetters;
            }


            if (c >= 'A')
            {
                return TokenOther;
            }

            // Only ASCII digits below 'A' count as digits; Unicode digits are handled by the
            // char.IsDigit branch above.
            if (c >= '0' && c <= '9')
            {
                return TokenDigits;
            }

            return TokenOther;
        }
    }
}
