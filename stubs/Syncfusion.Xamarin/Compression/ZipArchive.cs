// Stand-in for Syncfusion.Compression.Zip.ZipArchive: collects items and writes them with System.IO.Compression.
using System.Collections.Generic;
using System.IO;

namespace Syncfusion.Compression.Zip
{
    public class ZipArchive
    {
        private readonly List<(string Name, Stream Data, bool CloseStream)> _items = new List<(string, Stream, bool)>();

        public CompressionLevel DefaultCompressionLevel { get; set; } = CompressionLevel.Normal;

        /// <summary>
        /// Adds the stream's content, from its start, under the given name. With closeStream true
        /// the archive closes the stream when it is closed.
        /// </summary>
        public void AddItem(string itemName, Stream data, bool closeStream, FileAttributes attributes)
        {
            _items.Add((itemName, data, closeStream));
        }

        /// <summary>
        /// Writes the zip to the stream, leaving the stream at the end of the zip; closeStream
        /// closes it afterwards.
        /// </summary>
        public void Save(Stream stream, bool closeStream)
        {
            using (var archive = new System.IO.Compression.ZipArchive(stream, System.IO.Compression.ZipArchiveMode.Create, !closeStream))
            {
                foreach (var item in _items)
                {
                    // Normal, the one level there is, is System.IO.Compression's Optimal.
                    var entry = archive.CreateEntry(item.Name, System.IO.Compression.CompressionLevel.Optimal);
                    using (var output = entry.Open())
                    {
                        if (item.Data.CanSeek)
                            item.Data.Position = 0;
                        item.Data.CopyTo(output);
                    }
                }
            }
        }

        public void Close()
        {
            foreach (var item in _items)
            {
                if (item.CloseStream)
                    item.Data.Dispose();
            }
            _items.Clear();
        }
    }
}
