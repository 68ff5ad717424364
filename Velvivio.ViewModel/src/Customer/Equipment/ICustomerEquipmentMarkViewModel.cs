/*
 * Equipment mark picker, initialized asynchronously, that selects an existing mark by name.
 */
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Customer.Equipment
{
    public interface ICustomerEquipmentMarkViewModel
    {
        Task Initialize();

        Task SelectExistingMark(string markName);
    }
}
