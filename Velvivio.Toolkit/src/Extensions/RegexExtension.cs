/*
 * Pattern checks for emails and names. The email pattern is anchored only at its start, while the
 * name pattern must cover the whole string and accepts an empty one. A null input makes
 * Regex.IsMatch throw.
 */
using System.Text.RegularExpressions;

namespace Velvivio.Toolkit.Extensions
{
    public static class RegexExtension
	{
        const string REGEX_PATTERN_EMAIL = @"^[0-9a-zA-Z._-]+@{1}[0-9a-zA-Z.-]{2,}[.]{1}[a-zA-Z]+";
        const string REGEX_PATTERN_NAME = @"^[a-zà-ÿA-ZÀ-Ÿ0-9 \[\]\.\(\)\-_']*$";

		public static bool IsValidEmail(this string email) => Regex.IsMatch(email, REGEX_PATTERN_EMAIL);

        public static bool IsValidName(this string name) => Regex.IsMatch(name, REGEX_PATTERN_NAME);
	}
}
