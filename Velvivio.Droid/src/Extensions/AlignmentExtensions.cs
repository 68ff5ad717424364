/*
 * Converts Xamarin.Forms text alignments into Android gravity flags, with one method per axis. A
 * caller can OR a vertical result and a horizontal result into a single Gravity value. Both
 * methods take the same TextAlignment enum, which is aliased as VerticalAlignment for the vertical
 * method.
 */
using Android.Views;
using System;
using Xamarin.Forms;
using TextAlignment = Xamarin.Forms.TextAlignment;
using VerticalAlignment = Xamarin.Forms.TextAlignment;

namespace Velvivio.Droid.Extensions
{
    public static class AlignmentExtensions
    {
        public static GravityFlags ToHorizontalGravity(this TextAlignment alignment)
        {
            switch(alignment)
            {
                case TextAlignment.Center:
                    return GravityFlags.CenterHorizontal;
                case TextAlignment.End:
                    // End maps to the fixed Right flag, not to a flag that follows layout
                    // direction.
                    return GravityFlags.Right;
                case TextAlignment.Start:
                    return GravityFlags.Left;
                default:
                    // Any value other than Start, Center or End throws, with the value's name as
                    // the message.
                    throw new InvalidOperationException(alignment.ToString());
            }
        }

        public static GravityFlags ToVerticalGravity(this VerticalAlignment alignment)
        {
            switch (alignment)
            {
                case VerticalAlignment.Center:
                    return GravityFlags.CenterVertical;
                case VerticalAlignment.End:
                    return GravityFlags.Bottom;
                case VerticalAlignment.Start:
                    return GravityFlags.Top;
                default:
                    throw new InvalidOperationException(alignment.ToString());
            }
        }
    }
}
