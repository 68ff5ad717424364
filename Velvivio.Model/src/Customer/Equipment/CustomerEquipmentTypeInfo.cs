/*
 * Describes an equipment type, which carries an optional mark id next to its own optional id. It
 * serializes to JSON and to a raw record, and each id falls back on its own when null.
 */
using Velvivio.Model.Customer.Equipment.Json;
using Velvivio.Model.Customer.Raw;
using Velvivio.Resource;
using Newtonsoft.Json;

using System;
using System.Diagnostics.CodeAnalysis;

namespace Velvivio.Model.Customer.Equipment
{
    public class CustomerEquipmentTypeInfo : 
        ICustomerEquipmentTypeInfo
    {
        /// <summary>
        /// Leaves both Id and MarkId null and is used only by Undefined.
        /// </summary>
        private CustomerEquipmentTypeInfo(string name)
            : this(null, null, name)
        {

        }

        public CustomerEquipmentTypeInfo(Guid? id, Guid? markId, string name)
        {
            Id = id;
            MarkId = markId;
            Name = name;
        }

        public Guid? Id { get; }

        public Guid? MarkId { get; }

        public string Name { get; }

        /// <summary>
        /// The two ids are checked separately, so a type with an id but no mark sends its real id
        /// and the Guid.Empty text for MarkId.
        /// </summary>
        public string ToJson()
        {
            var json = new CustomerEquipmentTypeJson()
            {
                Id = Id?.ToString() ?? Guid.Empty.ToString(),
                MarkId = MarkId?.ToString() ?? Guid.Empty.ToString(),
                Name = Name
            };

            return JsonConvert.SerializeObject(json);
        }
        
        /// <summary>
        /// Both null ids become empty strings here, not the Guid.Empty text used in the JSON.
        /// </summary>
        public CustomerEquipmentTypeInfoRaw ToRaw() =>
            new CustomerEquipmentTypeInfoRaw()
            {
                Id = Id?.ToString() ?? string.Empty,
                MarkId = MarkId?.ToString() ?? string.Empty,
                Name = Name
            };

        /// <summary>
        /// Draws its label from the Undefined resource, not the Undefined_Female_ resource used by
        /// category and mark, and upper-cases it.
        /// </summary>
        public static ICustomerEquipmentTypeInfo Undefined =>
            new CustomerEquipmentTypeInfo(AppResources.Undefined.ToUpper());
    }
}
