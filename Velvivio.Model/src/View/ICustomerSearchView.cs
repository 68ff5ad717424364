/*
 * A customer search view; the callback receives the chosen customer and returns a Task to await.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Customer;

namespace Velvivio.Model.View
{
    public interface ICustomerSearchView : IView
    {
        CustomInitialization Initialization(Func<ICustomerInfo, Task> callbackCustomerSelected);
    }
}
