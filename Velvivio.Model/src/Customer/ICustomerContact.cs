/*
 * The naming part of a customer: type, company, civility, and first and last names. It also
 * supplies two ready-made names, ReadableName and SortableName.
 */
using Velvivio.Model.Customer.Civility;
using Velvivio.Model.Customer.Type;

namespace Velvivio.Model.Customer
{
    public interface ICustomerContact
    {
        CustomerTypeEnum Type { get; }

        string CompanyName { get; }

        CustomerCivilityEnum Civility { get; }

        string FirstName { get; }

        string LastName { get; }

        string ReadableName { get; }
        
        string SortableName { get; }
    }
}
