/*
 * Prepares user text for HTML display: line breaks become <br> and runs of spaces collapse.
 * EnsureValidHtml then returns an empty string when no visible text is left once every tag is
 * replaced by a space.
 */
using System.Text.RegularExpressions;

namespace Velvivio.Toolkit.Extensions
{
    public static class HtmlExtension
    {
        public static string EnsureValidHtml(this string html)
        {
            if (html.IsNullOrEmpty())
            {
                return string.Empty;
            }

            string formatedHtml = html.FormatWithTextLines();

            // E.g. "<br><br>" from blank lines strips to nothing, so an empty string is returned
            // rather than markup with no text.
            return formatedHtml.IsNullOrEmpty() || formatedHtml.ScriptTags().IsNullOrEmpty() 
                        ? string.Empty 
                        : formatedHtml;
        }

        public static string WrapTag(this string html, string tag) => $"<{tag}>{html}</{tag}>";

        public static string ScriptTags(this string html) => Regex.Replace(html, @"<\/?[^>]+>", " ").CleanupSpaces().Trim();

        public static string FormatWithTextLines(this string value)
        {
            // CRLF, a lone CR and LF each become one <br>.
            return value.IsNullOrEmpty() ? string.Empty : Regex.Replace(value, @"\r\n?|\n", "<br>").CleanupSpaces().Trim();
        }
    }
}
