/*
 * Empty base class that the SQLite row types here derive from.
 */
namespace Velvivio.Model.Cache
{
    public class SQLiteObject
    {
        public SQLiteObject()
        {
        }
    }
}
