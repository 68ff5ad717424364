// Stand-in for Mapsui.UI.Forms 4.x Callout: the bubble over a pin, showing its label and address, raising CalloutClicked.
using System;
using Mapsui.Styles;
using Xamarin.Forms;

namespace Mapsui.UI.Forms
{
    public class Callout
    {
        public Callout(Pin pin)
        {
            Pin = pin;
        }

        public Pin Pin { get; }

        public CalloutType Type { get; set; }

        public Point Anchor { get; set; }

        public double RectRadius { get; set; }

        public ArrowAlignment ArrowAlignment { get; set; }

        public double ArrowHeight { get; set; }

        public double TitleFontSize { get; set; }

        public double SubtitleFontSize { get; set; }

        public bool IsVisible { get; internal set; }

        public event EventHandler<CalloutClickedEventArgs> CalloutClicked;

        /// <summary>Reports a tap on the callout (called by the platform or host).</summary>
        public void SendCalloutClicked(int numOfTaps = 1)
        {
            CalloutClicked?.Invoke(this, new CalloutClickedEventArgs(this, Pin.Position, numOfTaps));
        }
    }
}
