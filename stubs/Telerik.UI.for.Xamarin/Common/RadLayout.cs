// Stand-in for Telerik UI for Xamarin RadLayout<T>: a plain Xamarin.Forms layout placing its children side by side.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Common
{
    public class RadLayout<T> : Layout<T> where T : View
    {
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var left = x;
            foreach (var child in Children)
            {
                if (!child.IsVisible)
                    continue;

                var size = child.Measure(width - (left - x), height, MeasureFlags.IncludeMargins).Request;
                LayoutChildIntoBoundingRegion(child, new Rectangle(left, y, size.Width, height));
                left += size.Width;
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            double width = 0, height = 0;
            foreach (var child in Children)
            {
                if (!child.IsVisible)
                    continue;

                var size = child.Measure(widthConstraint, heightConstraint, MeasureFlags.IncludeMargins).Request;
                width += size.Width;
                if (size.Height > height)
                    height = size.Height;
            }

            return new SizeRequest(new Size(width, height));
        }
    }
}
