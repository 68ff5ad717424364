/*
 * String helpers: null-safe trim, replace and compare variants that return an empty string or
 * false for null, plus space cleanup, truncation, MD5 hashing, fuzzy matching and building a
 * FormattedString. CleanupSpaces, built on TryReplace and a shared regex, is also used by the HTML
 * helpers.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

using F23.StringSimilarity;

using Xamarin.Forms;

namespace Velvivio.Toolkit.Extensions
{
	public static class StringExtension
	{
        /// <summary>
        /// Matches runs of two or more space characters only; tabs and line breaks are left alone.
        /// </summary>
        static readonly Regex RegCleanupSpaces = new Regex(" {2,}");

        public static FormattedString ToFormatted(this string value, Color textColor, double fontSize, FontAttributes fontAttributes)
        {
            var formattedString = new FormattedString();

            formattedString.Spans.Add(value, textColor, fontSize, fontAttributes);

            return formattedString;
        }

        public static string TryReplace(this string value, Regex regex, string replacement) 
            => value.IsNullOrEmpty() ? string.Empty : regex.Replace(value, replacement);

        public static string TryTrim(this string value) => value.IsNullOrEmpty() ? string.Empty : value.Trim();

        public static string TryTrimStart(this string value) => value.IsNullOrEmpty() ? string.Empty : value.TrimStart();

        /// <summary>
        /// A null on either side gives false, so two nulls are not equal here.
        /// </summary>
        public static bool TryEquals(this string value, string otherValue, StringComparison comparisonType) => value != null && otherValue != null && value.Equals(otherValue, comparisonType);

        public static bool TryContains(this string value, string otherValue, StringComparison comparisonType) => value != null && otherValue != null && value.Contains(otherValue, comparisonType);

        public static bool TryStartsWith(this string value, string otherValue, StringComparison comparisonType) => value != null && otherValue != null && value.StartsWith(otherValue, comparisonType);

        /// <summary>
        /// An empty array gives false; otherwise the result is true when any element is null or
        /// empty.
        /// </summary>
        public static bool AtLeastOneIsNullOrEmpty(this string[] values)
        {
            var itemIsNullOrEmpty = false;

            if (values.Length == 0)
            {
                return itemIsNullOrEmpty;
            }
            
            return values.Any(value => value.IsNullOrEmpty());
        }

        /// <summary>
        /// Cuts the value to its first maxLength characters; a shorter value is returned as it is.
        /// </summary>
        public static string SubString(this string value, int maxLength) => value.Length > maxLength ? value.Substring(0, maxLength) : value;

        /// <summary>
        /// Encoding.ASCII turns non-ASCII characters into '?', so they hash alike. The result is 32
        /// uppercase hex digits.
        /// </summary>
        public static string ToMd5(this string value)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.ASCII.GetBytes(value))).Replace("-", string.Empty);
        }

        /// <summary>
        /// A case-insensitive substring match returns true at once. Otherwise the normalized
        /// Levenshtein similarity, 1 minus the edit distance over the longer length, must reach the
        /// coefficient. E.g. "kitten" against "sitting": distance 3 over length 7 gives about
        /// 0.571.
        /// </summary>
        public static bool IsMatchBySimilarity(this string s1, string s2, double similarityCoefficient)
        {
            if (s1.Contains(s2, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            var nl = new NormalizedLevenshtein();
            var result = nl.Similarity(s1, s2);

            return result >= similarityCoefficient || Math.Abs(result - similarityCoefficient) <= double.Epsilon;
        }

        public static string CleanupSpaces(this string value) => value.TryReplace(RegCleanupSpaces, " ").Trim();

        /// <summary>
        /// E.g. "01 23.45-67" gives "01234567".
        /// </summary>
        public static string CleanPhoneNumber(this string value) => value.CleanupSpaces().Replace(" ", "").Replace(".", "").Replace("-", "");

        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        /// <summary>
        /// Empty counts as missing, so "" also returns defaultValue.
        /// </summary>
        public static string GetValueOrDefault(this string value, string defaultValue) => !value.IsNullOrEmpty() ? value : defaultValue;

        /// <summary>
        /// Null for a null or empty value, so "" and null reach the caller alike.
        /// </summary>
        public static string GetValueOrDefault(this string value) => value.GetValueOrDefault(null);
	}
}
