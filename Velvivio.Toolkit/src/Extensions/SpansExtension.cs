/*
 * Appends styled Xamarin.Forms Span objects to a span list, such as the Spans of a
 * FormattedString, so that text and line breaks can be built up piece by piece. Each call adds to
 * the end of the list, so the order of calls is the order the text appears in.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace Velvivio.Toolkit.Extensions
{
    public static class SpansExtension
    {
        /// <summary>
        /// Named Add, so it is chosen over IList.Add only when the extra arguments are given.
        /// </summary>
        public static void Add(this IList<Span> spans, string text, Color textColor, double fontSize, FontAttributes fontAttributes = FontAttributes.None)
        {
            // Properties not set here, such as the font family, keep their Span defaults.
            spans.Add(new Span
                      {
                          Text = text,
                          TextColor = textColor,
                          FontSize = fontSize,
                          FontAttributes = fontAttributes
                      });
        }

        /// <summary>
        /// Adds two entries per call: the styled text, then a separate line-break span.
        /// </summary>
        public static void AddLine(this IList<Span> spans, string text, Color textColor, double fontSize, FontAttributes fontAttributes = FontAttributes.None)
        {
            spans.Add(new Span
                      {
                          Text = text,
                          TextColor = textColor,
                          FontSize = fontSize,
                          FontAttributes = fontAttributes
                      });

            // The newline span carries the font size so the line height matches the text.
            spans.Add(new Span
                      {
                          Text = System.Environment.NewLine,
                          FontSize = fontSize
                      });
        }

        /// <summary>
        /// Adds only a line break with no text, for example to leave a blank line sized by
        /// fontSize.
        /// </summary>
        public static void AddLine(this IList<Span> spans, double fontSize, FontAttributes fontAttributes = FontAttributes.None)
        {
            // Unlike the line break in the text overload, this one also takes fontAttributes but
            // sets no color.
            spans.Add(new Span
                      {
                          Text = System.Environment.NewLine,
                          FontSize = fontSize,
                          FontAttributes = fontAttributes
                      });
        }
    }
}
