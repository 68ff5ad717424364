/*
 * SQLite row for a cached event type, keyed and indexed by Id, with name, color and the mobile
 * display flag stored as plain columns.
 */
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.EventType.Raw
{
    public class EventTypeRaw : SQLiteObject
    {
        [PrimaryKey, Indexed]
        public string Id { get; set; }

        public string Name { get; set; }

        public string Color { get; set; }

        public bool IsDisplayedOnMobile { get; set; }
    }
}
