/*
 * Prints a file stream by first copying it into the personal folder and then handing that file's
 * path to the system print manager through a custom adapter; any failure is swallowed, so callers
 * get no signal.
 */
using Android.Content;
using Android.Print;
using Velvivio.Droid.Adapters;
using Velvivio.Model.File;
using Velvivio.Service.Print;
using System;
using System.IO;
using Xamarin.Essentials;

namespace Velvivio.Droid.Services
{
    /// <summary>
    /// Represents the Android implementation of <see cref="IPrintService"/>
    /// </summary>
    public class PrintService : IPrintService
    {
        /// <inheritdoc />
        public void Print(IFileStream fileStream)
        {
            try
            {
                var root = EnvironmentDroid.GetPersonalFolder();
                var filePath = Path.Combine(root, fileStream.Name);
                // Create truncates an existing file of the same name; the stream is rewound before
                // copying and closed afterward, so the caller can't reuse it.
                using (var fileOnDroid = File.Create(filePath))
                {
                    fileStream.Stream.Position = 0;
                    fileStream.Stream.CopyTo(fileOnDroid);
                    fileStream.Stream.Close();
                }

                string file = filePath;

                PrintManager printMgr = (PrintManager)Platform.CurrentActivity.GetSystemService(Context.PrintService);
                PrintDocumentAdapter printAdapter = new CustomPrintDocumentAdapter(file);
                printMgr.Print(fileStream.Name, printAdapter, null);
            }
            catch (Exception)
            {
            }
        }
    }
}
