// Stand-in for Syncfusion.Compression's zip item attributes: the attribute the app gives.
namespace Syncfusion.Compression
{
    public enum FileAttributes
    {
        Normal
    }
}
