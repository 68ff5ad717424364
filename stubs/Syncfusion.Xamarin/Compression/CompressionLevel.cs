// Stand-in for Syncfusion.Compression's compression level: the level the app asks for.
namespace Syncfusion.Compression
{
    public enum CompressionLevel
    {
        Normal
    }
}
