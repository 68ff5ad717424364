// Stand-in for SignaturePad.Forms' SignaturePadView: a ContentView keeping the drawn strokes as point lists and rendering them to a PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat
    {
        Png = 0
    }

    /// <summary>
    /// Only a size can be given here, while the library's SizeOrScale can also carry a scale factor
    /// relative to the view.
    /// </summary>
    public readonly struct SizeOrScale
    {
        public SizeOrScale(Size size) => Size = size;

        public Size Size { get; }
    }

    /// <summary>
    /// There is no BackgroundColor setting here as there is in the library, so pixels that no
    /// stroke covers stay fully transparent.
    /// </summary>
    public class ImageConstructionSettings
    {
        public SizeOrScale? DesiredSizeOrScale { get; set; }

        public bool? ShouldCrop { get; set; }

        public Color? StrokeColor { get; set; }

        public float? StrokeWidth { get; set; }
    }

    public class SignaturePadView : ContentView
    {
        List<Point[]> _strokes = new List<Point[]>();

        /// <summary>The strokes drawn so far, in view coordinates; the host draws by setting them.</summary>
        public IEnumerable<IEnumerable<Point>> Strokes
        {
            get => _strokes.Select(stroke => (IEnumerable<Point>)stroke.ToArray()).ToList();
            set
            {
                _strokes = (value ?? Enumerable.Empty<IEnumerable<Point>>())
                    .Select(stroke => stroke.ToArray())
                    .Where(stroke => stroke.Length > 0)
                    .ToList();
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsBlank));
            }
        }

        public bool IsBlank => _strokes.Count == 0;

        /// <summary>
        /// Draws the strokes fitted (keeping their proportions) into the desired size, or at view
        /// size when none is given; cropping keeps only the area the strokes cover. A blank pad
        /// gives a transparent image.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, ImageConstructionSettings settings)
        {
            settings ??= new ImageConstructionSettings();
            var strokeWidth = Math.Max(settings.StrokeWidth ?? 2f, 0.1f);
            var color = settings.StrokeColor ?? Color.Black;

            var source = Bounds;
            if (((settings.ShouldCrop ?? false) && !IsBlank) || source.Width <= 0 || source.Height <= 0)
            {
                source = StrokeBounds(strokeWidth);
            }
            var desired = settings.DesiredSizeOrScale?.Size ?? source.Size;
            var width = Math.Max(1, (int)Math.Ceiling(desired.Width));
            var height = Math.Max(1, (int)Math.Ceiling(desired.Height));
            var scale = Math.Min(width / source.Width, height / source.Height);
            var offsetX = (width - source.Width * scale) / 2 - source.X * scale;
            var offsetY = (height - source.Height * scale) / 2 - source.Y * scale;

            var pixels = new byte[width * height * 4];
            var rgba = new[] { ToByte(color.R), ToByte(color.G), ToByte(color.B), ToByte(color.A) };
            var radius = Math.Max(strokeWidth * scale / 2, 0.5);
            foreach (var stroke in _strokes)
            {
                var points = stroke.Select(p => new Point(p.X * scale + offsetX, p.Y * scale + offsetY)).ToArray();
                Stamp(pixels, width, height, points[0], radius, rgba);
                for (var i = 1; i < points.Length; i++)
                {
                    var steps = (int)Math.Ceiling(points[i].Distance(points[i - 1]) * 2) + 1;
                    for (var step = 1; step <= steps; step++)
                    {
                        var t = (double)step / steps;
                        var at = new Point(points[i - 1].X + (points[i].X - points[i - 1].X) * t, points[i - 1].Y + (points[i].Y - points[i - 1].Y) * t);
                        Stamp(pixels, width, height, at, radius, rgba);
                    }
                }
            }
            // The format argument is ignored and the stream always holds PNG, whereas
            // SignaturePad.Forms writes JPEG when asked for SignatureImageFormat.Jpeg.
            return Task.FromResult<Stream>(new MemoryStream(Png.Encode(width, height, pixels)));
        }

        Rectangle StrokeBounds(double strokeWidth)
        {
            var points = _strokes.SelectMany(stroke => stroke).ToList();
            if (points.Count == 0)
            {
                return new Rectangle(0, 0, 1, 1);
            }
            var margin = strokeWidth / 2;
            var left = points.Min(p => p.X) - margin;
            var top = points.Min(p => p.Y) - margin;
            return new Rectangle(left, top, points.Max(p => p.X) + margin - left, points.Max(p => p.Y) + margin - top);
        }

        static void Stamp(byte[] pixels, int width, int height, Point center, double radius, byte[] rgba)
        {
            var minX = Math.Max(0, (int)Math.Floor(center.X - radius));
            var maxX = Math.Min(width - 1, (int)Math.Floor(center.X + radius));
            var minY = Math.Max(0, (int)Math.Floor(center.Y - radius));
            var maxY = Math.Min(height - 1, (int)Math.Floor(center.Y + radius));
            for (var y = minY; y <= maxY; y++)
            {
                for (var x = minX; x <= maxX; x++)
                {
                    var dx = x + 0.5 - center.X;
                    var dy = y + 0.5 - center.Y;
                    var inside = dx * dx + dy * dy <= radius * radius
                                 || (x == (int)Math.Floor(center.X) && y == (int)Math.Floor(center.Y));
                    if (inside)
                    {
                        Buffer.BlockCopy(rgba, 0, pixels, (y * width + x) * 4, 4);
                    }
                }
            }
        }

        static byte ToByte(double channel) => (byte)Math.Round(Math.Clamp(channel, 0, 1) * 255);
    }
}
