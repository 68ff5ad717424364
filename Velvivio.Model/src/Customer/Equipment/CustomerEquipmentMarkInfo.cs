/*
 * Describes an equipment mark with an optional id and serializes it to JSON and to a raw record. A
 * null id is written as the text of Guid.Empty in JSON but as an empty string in the raw record.
 * Undefined gives an id-less placeholder with an upper-cased label.
 */
using Velvivio.Model.Customer.Equipment.Json;
using Velvivio.Model.Customer.Raw;
using Velvivio.Resource;

using Newtonsoft.Json;

using System;

namespace Velvivio.Model.Customer.Equipment
{
    public class CustomerEquipmentMarkInfo : ICustomerEquipmentMarkInfo
    {
        /// <summary>
        /// Private, and used only by Undefined, so it always leaves Id null.
        /// </summary>
        private CustomerEquipmentMarkInfo(string name)
            : this(null, name)
        {

        }

        public CustomerEquipmentMarkInfo(Guid? id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid? Id { get; }

        public string Name { get; }

        /// <summary>
        /// The JSON never contains a null id, because a missing one is replaced by the Guid.Empty
        /// text.
        /// </summary>
        public string ToJson()
        {
            var json = new CustomerEquipmentMarkJson()
            {
                Id = Id?.ToString() ?? Guid.Empty.ToString(),
                Name = Name
            };

            return JsonConvert.SerializeObject(json);
        }

        public CustomerEquipmentMarkInfoRaw ToRaw() =>
            new CustomerEquipmentMarkInfoRaw()
            {
                Id = Id?.ToString() ?? String.Empty,
                Name = Name
            };

        /// <summary>
        /// Uses the same Undefined_Female_ resource as category, and each read returns a new
        /// instance.
        /// </summary>
        public static ICustomerEquipmentMarkInfo Undefined =>
            new CustomerEquipmentMarkInfo(AppResources.Undefined_Female_.ToUpper());
    }
}
