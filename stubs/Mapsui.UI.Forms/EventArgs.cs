// Stand-in for Mapsui.UI.Forms 4.x click event arguments.
using System;

namespace Mapsui.UI.Forms
{
    public class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Position point, int numOfTaps)
        {
            Point = point;
            NumOfTaps = numOfTaps;
        }

        public Position Point { get; }

        public int NumOfTaps { get; }

        public bool Handled { get; set; }
    }

    public class PinClickedEventArgs : EventArgs
    {
        public PinClickedEventArgs(Pin pin, Position point, int numOfTaps)
        {
            Pin = pin;
            Point = point;
            NumOfTaps = numOfTaps;
        }

        public Pin Pin { get; }

        public Position Point { get; }

        public int NumOfTaps { get; }

        public bool Handled { get; set; }
    }

    public class CalloutClickedEventArgs : EventArgs
    {
        public CalloutClickedEventArgs(Callout callout, Position point, int numOfTaps)
        {
            Callout = callout;
            Point = point;
            NumOfTaps = numOfTaps;
        }

        public Callout Callout { get; }

        public Position Point { get; }

        public int NumOfTaps { get; }

        public bool Handled { get; set; }
    }
}
