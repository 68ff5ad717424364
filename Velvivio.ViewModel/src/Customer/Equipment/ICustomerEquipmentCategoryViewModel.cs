/*
 * Equipment category picker: Initialize prepares it asynchronously, and SelectExistingCategory
 * picks a category by name.
 */
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Customer.Equipment
{
    public interface ICustomerEquipmentCategoryViewModel
    {
        Task Initialize();

        Task SelectExistingCategory(string categoryName);
    }
}
