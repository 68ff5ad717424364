// See https://learn.microsoft.com/en-us/xamarin/android/deploy-test/linker/linker-preserve

using Akavache.Sqlite3;

namespace Velvivio.Droid
{
    /// <summary>
    /// Prevents the linker from removing the Akavache SQLite blob cache types.
    /// </summary>
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            // Reading each type once keeps a static reference to it, so the linker cannot strip
            // the Akavache SQLite cache implementations.
            _ = typeof(SQLitePersistentBlobCache).FullName;
            _ = typeof(SQLiteEncryptedBlobCache).FullName;
        }
    }
}
