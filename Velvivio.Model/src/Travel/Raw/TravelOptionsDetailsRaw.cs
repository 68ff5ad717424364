/*
 * SQLite row for travel options. Its constructor gives every instance the same default primary
 * key, so only the other two columns vary.
 */
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.Travel.Raw
{
    public class TravelOptionsDetailsRaw : SQLiteObject
    {
        public TravelOptionsDetailsRaw() => Id = "TRAVEL_OPTIONS";


        [PrimaryKey]
        public string Id { get; set; }
        public string StartingPoint { get; set; }
        public string Address { get; set; }
    }
}
