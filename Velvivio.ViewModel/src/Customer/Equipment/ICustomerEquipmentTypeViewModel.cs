/*
 * Equipment type picker, scoped to one mark by its id and name, that selects an existing type by
 * name.
 */
using System;
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Customer.Equipment
{
    public interface ICustomerEquipmentTypeViewModel
    {
        Task Initialize(Guid markId, string markName);

        Task SelectExistingType(string typeName);
    }
}
