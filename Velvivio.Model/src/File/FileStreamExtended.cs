/*
 * Pairs a file name with its stream; both are settable, and nothing here closes or disposes the
 * stream, so whoever holds it stays responsible for it.
 */
namespace Velvivio.Model.File
{
    using System.IO;

    public class FileStreamExtended : IFileStream
    {
        public FileStreamExtended(string name, Stream fileStream)
        {
            Name = name;
            Stream = fileStream;
        }

        public string Name { get; set; }

        public Stream Stream { get; set; }
    }
}
