// Stand-in for Xamarin.Essentials FilePicker: "picks" the files the host is given (FilePicker.HostPicks or VELVIVIO_PICK_FILE).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FilePickerFileType
    {
        /// <summary>The types are kept for the record only: the host picks whatever path it is given.</summary>
        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes) => FileTypes = fileTypes;

        public IDictionary<DevicePlatform, IEnumerable<string>> FileTypes { get; }
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }

        public FilePickerFileType FileTypes { get; set; }
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath ?? throw new ArgumentNullException(nameof(fullPath));
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; set; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class FilePicker
    {
        /// <summary>
        /// Host hook: the paths the user "picks", separated by the platform's path separator (':' on
        /// Linux). When null, VELVIVIO_PICK_FILE is read. Empty means the user cancels.
        /// </summary>
        public static string HostPicks { get; set; }

        /// <summary>Returns null (cancelled) when the host was given no path; a missing file throws.</summary>
        public static Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
        {
            var paths = (HostPicks ?? Environment.GetEnvironmentVariable("VELVIVIO_PICK_FILE") ?? string.Empty)
                .Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (paths.Length == 0)
            {
                return Task.FromResult<IEnumerable<FileResult>>(null);
            }
            var missing = paths.FirstOrDefault(path => !File.Exists(path));
            if (missing != null)
            {
                throw new FileNotFoundException("The picked file does not exist.", missing);
            }
            Console.WriteLine($"[pick] {options?.PickerTitle}: {string.Join(", ", paths)}");
            return Task.FromResult<IEnumerable<FileResult>>(paths.Select(path => new FileResult(Path.GetFullPath(path))).ToList());
        }
    }
}
