// Stand-in for Xamarin.Essentials PhoneDialer, Vibration and Share: the host reports each as one line on the console.
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }
            Console.WriteLine($"[dial] {number}");
        }
    }

    public static class Vibration
    {
        public static void Vibrate() => Console.WriteLine("[vibrate]");
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath ?? throw new ArgumentNullException(nameof(fullPath));
        }

        public string FullPath { get; }

        public string FileName => Path.GetFileName(FullPath);
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }

        /// <summary>
        /// Never read in this stub; in Xamarin.Essentials these bounds place the share popover on
        /// iPad.
        /// </summary>
        public Rectangle PresentationSourceBounds { get; set; } = Rectangle.Empty;
    }

    public static class Share
    {
        /// <summary>The file must exist, as a share sheet would need to read it.</summary>
        public static Task RequestAsync(ShareFileRequest request)
        {
            if (request?.File == null)
            {
                throw new ArgumentException("A file to share is required.", nameof(request));
            }
            if (!File.Exists(request.File.FullPath))
            {
                throw new FileNotFoundException("The file to share does not exist.", request.File.FullPath);
            }
            Console.WriteLine($"[share] {request.Title}: {request.File.FullPath}");
            return Task.CompletedTask;
        }
    }
}
