/*
 * Appends formatted text followed by a line terminator and returns the builder for chaining.
 */
using System.Text;

namespace Velvivio.Toolkit.Extensions
{
    public static class StringBuilderExtension
    {
        public static StringBuilder AppendFormatLine(this StringBuilder sb, string format, params object[] args)
            => sb.AppendFormat(format, args).AppendLine();
    }
}
