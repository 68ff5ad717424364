/*
 * SQLite row form of a custom field, stored as strings and primitives. Id is the primary key, and
 * InternalName also carries an index.
 */
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.CustomField.Raw
{
    public class CustomFieldRaw : SQLiteObject
    {
        [PrimaryKey, Indexed]
        public string Id { get; set; }

        public string Name { get; set; }

        [Indexed]
        public string InternalName { get; set; }

        public string FieldType { get; set; }

        public string Assignment { get; set; }

        public bool IsHighlighted { get; set; }

        public bool IsDisplayedOnMobile { get; set; }

        public int? MaximumLength { get; set; }
    }
}
