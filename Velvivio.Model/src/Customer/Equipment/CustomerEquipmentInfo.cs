/*
 * An immutable description of one customer equipment item, which refers to its mark, type,
 * category and energy by optional ids. Duplicate makes a copy under a fresh id, ToJson picks
 * either the creation payload or the update payload, and ToRaw flattens the item for storage.
 * ToRaw splits the installation date into separate year, month and day fields. Every property is
 * get-only, so changing an item means building a new instance.
 */
using Velvivio.Toolkit.Types;
using Velvivio.Model.Customer.Equipment.Json;
using Velvivio.Model.Customer.Raw;
using System;

namespace Velvivio.Model.Customer.Equipment
{
    public class CustomerEquipmentInfo : ICustomerEquipmentInfo
    {
        /// <summary>
        /// Arguments are assigned without any checks, so null strings, null ids and a null
        /// installation date are kept exactly as given.
        /// </summary>
        public CustomerEquipmentInfo(Guid id,
                                     Guid clientId,
                                     Guid? markId,
                                     Guid? typeId,
                                     Guid? categoryId,
                                     Guid? energyId,
                                     string name,
                                     int? power,
                                     string reference,
                                     bool isInstalledByAccount,
                                     string supportPhone,
                                     string supportPhoneCountryCode,
                                     string observation,
                                     DecomposedDate installationDate,
                                     bool isUsed)
        {
            Id = id;
            ClientId = clientId;
            MarkId = markId;
            TypeId = typeId;
            CategoryId = categoryId;
            EnergyId = energyId;
            Name = name;
            Power = power;
            Reference = reference;
            IsInstalledByAccount = isInstalledByAccount;
            InstallationDate = installationDate;
            SupportPhone = supportPhone;
            SupportPhoneCountryCode = supportPhoneCountryCode;
            Observation = observation;
            IsUsed = isUsed;
        }

        public Guid Id { get; }

        public Guid ClientId { get; }

        public Guid? MarkId { get; }

        public Guid? TypeId { get; }

        public Guid? CategoryId { get; }

        public Guid? EnergyId { get; }

        public string Name { get; }

        public int? Power { get; }

        public string Reference { get; }

        public bool IsInstalledByAccount { get; }

        public string SupportPhone { get; }

        public string SupportPhoneCountryCode { get; }

        public string Observation { get; }

        /// <summary>
        /// ToRaw reads this with the ?. operator, so a null date leaves all three raw date fields
        /// null instead of throwing.
        /// </summary>
        public DecomposedDate InstallationDate { get; }

        public bool IsUsed { get; }

        /// <summary>
        /// The copy gets a new random id, the name passed in, an empty Reference and IsUsed set to
        /// false. Every other value is carried over, including ClientId, the four linked ids and
        /// InstallationDate. For example, duplicating an item whose Reference is X12 and whose
        /// IsUsed is true yields Reference "" and IsUsed false.
        /// </summary>
        public ICustomerEquipmentInfo Duplicate(string name) =>
            new CustomerEquipmentInfo(Guid.NewGuid(),
                                      ClientId,
                                      MarkId,
                                      TypeId,
                                      CategoryId,
                                      EnergyId,
                                      name,
                                      Power,
                                      string.Empty,
                                      IsInstalledByAccount,
                                      SupportPhone,
                                      SupportPhoneCountryCode,
                                      Observation,
                                      InstallationDate,
                                      false);
       
        /// <summary>
        /// Only the flag decides which builder runs, true for CustomerEquipmentCreateJson and false
        /// for CustomerEquipmentUpdateJson. The item itself does not record whether it has already
        /// been created.
        /// </summary>
        public string ToJson(bool isCreation) =>
            isCreation
                ? CustomerEquipmentCreateJson.ToJson(this)
                : CustomerEquipmentUpdateJson.ToJson(this);

        /// <summary>
        /// Null linked ids become null strings here. This differs from the category, mark and type
        /// raw records, which turn a null id into an empty string. Power stays nullable.
        /// </summary>
        public CustomerEquipmentInfoRaw ToRaw() =>
            new CustomerEquipmentInfoRaw
            {
                Id = Id.ToString(),
                ClientId = ClientId.ToString(),
                MarkId = MarkId?.ToString(),
                TypeId = TypeId?.ToString(),
                CategoryId = CategoryId?.ToString(),
                EnergyId = EnergyId?.ToString(),
                Power = Power,
                Name = Name,
                Reference = Reference,
                IsInstalledByAccount = IsInstalledByAccount,
                InstallationDateYear = InstallationDate?.Year,
                InstallationDateMonth = InstallationDate?.Month,
                InstallationDateDay = InstallationDate?.Day,
                SupportPhone = SupportPhone,
                SupportPhoneCountryCode = SupportPhoneCountryCode,
                Observation = Observation,
                IsUsed = IsUsed
            };
    }
}
