namespace Velvivio.DataSource
{
    using System;

    /// <summary>
    /// Naming the SQLite cache type here keeps it from being trimmed. The static constructor throws
    /// when it runs, so nothing should touch LinkerPreserve at runtime.
    /// </summary>
    [Preserve]
    public static class LinkerPreserve
    {
        // We want to kick the linker off the Sqlite3.Preserve class because
        // the linker thinks it will never be used, but it's actual used
        // when the actual SQLite library calls back into Mono in native code.
        // This is accomplished by calling SQLitePersistentBlobCache. Note,
        // Once using an Private Static method, may case not executed.
        //
        // We'll use `SQLitePersistentBlobCache` from `Akavache.Sqlite3`.
        static LinkerPreserve() => throw new Exception(typeof(Akavache.Sqlite3.SQLitePersistentBlobCache).FullName);
    }
}
