/*
 * Describes an equipment energy with an optional id and a name. Unlike category and mark it has no
 * serialization, and its Undefined label is not upper-cased.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Velvivio.Resource;
using Velvivio.Model.Customer.Raw;

namespace Velvivio.Model.Customer.Equipment
{
    public class CustomerEquipmentEnergyInfo : 
        ICustomerEquipmentEnergyInfo
    {
        private CustomerEquipmentEnergyInfo(string name)
            : this(null, name)
        {

        }

        public CustomerEquipmentEnergyInfo(Guid? id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid? Id { get; }

        public string Name { get; }

        /// <summary>
        /// A new instance with a null Id is built on each read.
        /// </summary>
        public static ICustomerEquipmentEnergyInfo Undefined =>
            new CustomerEquipmentEnergyInfo(AppResources.Undefined_Female_);
    }
}
