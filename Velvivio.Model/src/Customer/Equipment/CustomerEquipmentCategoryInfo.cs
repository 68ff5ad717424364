/*
 * Describes an equipment category with an optional id and builds both a JSON payload and a raw
 * record from it. A null id is written differently in each: as the text of Guid.Empty in JSON and
 * as an empty string in the raw record. Undefined supplies a placeholder with no id and an
 * upper-cased localized label.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Newtonsoft.Json;

using Velvivio.Model.Customer.Equipment.Json;
using Velvivio.Model.Customer.Raw;

using Velvivio.Resource;

namespace Velvivio.Model.Customer.Equipment
{
    public class CustomerEquipmentCategoryInfo : 
        ICustomerEquipmentCategoryInfo
    {
        /// <summary>
        /// Being private, this constructor is reachable only from Undefined, and it leaves Id null.
        /// </summary>
        private CustomerEquipmentCategoryInfo(string name)
            : this(null, name)
        {

        }

        public CustomerEquipmentCategoryInfo(Guid? id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid? Id { get; }

        public string Name { get; }

        public string ToJson()
        {
            var json = new CustomerEquipmentCategoryJson()
            {
                Id = Id?.ToString() ?? Guid.Empty.ToString(),
                Name = Name
            };

            return JsonConvert.SerializeObject(json);
        }

        public CustomerEquipmentCategoryInfoRaw ToRaw() =>
            new CustomerEquipmentCategoryInfoRaw()
            {
                Id = Id?.ToString() ?? string.Empty,
                Name = Name
            };

        /// <summary>
        /// This is a property that builds a new instance on every read, so two reads never return
        /// the same reference.
        /// </summary>
        public static ICustomerEquipmentCategoryInfo Undefined =>
            new CustomerEquipmentCategoryInfo(AppResources.Undefined_Female_.ToUpper());
    }
}
