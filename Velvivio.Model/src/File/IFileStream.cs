/*
 * Pairs a file name with a Stream.
 */
using System.IO;

namespace Velvivio.Model.File
{
    public interface IFileStream
    {
        string Name { get; }

        Stream Stream { get; }
    }
}
