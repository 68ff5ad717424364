// Stand-in for 001's PrintService (Android's print manager): the document is written under the data folder's print/ and the job printed.
using System;
using System.IO;
using Velvivio.Host.Platform;
using Velvivio.Model.File;
using Velvivio.Service.Print;

namespace Velvivio.Host.Services
{
    public class PrintServiceHost : IPrintService
    {
        /// <summary>As on the phone, every failure is swallowed.</summary>
        public void Print(IFileStream fileStream)
        {
            try
            {
                var path = Path.Combine(HostFolders.Folder("print"), Path.GetFileName(fileStream.Name));
                using (var file = File.Create(path))
                {
                    fileStream.Stream.Position = 0;
                    fileStream.Stream.CopyTo(file);
                    fileStream.Stream.Close();
                }
                Console.WriteLine($"[print] {path}");
            }
            catch (Exception e)
            {
                Console.WriteLine($"[print] failed: {e.Message}");
            }
        }
    }
}
