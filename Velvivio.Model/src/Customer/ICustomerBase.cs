/*
 * Joins a customer's naming and phone parts with an id, an external id, an email and a blocked
 * flag.
 */
using System;

namespace Velvivio.Model.Customer
{
    public interface ICustomerBase : ICustomerContact, ICustomerPhone
    {
        Guid Id { get; }

        string ExternalId { get; }

        string Email { get; }

        bool IsBlocked { get; }
    }
}
