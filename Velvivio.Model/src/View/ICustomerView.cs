/*
 * A customer view set up from a customer id.
 */
using System;

namespace Velvivio.Model.View
{
    public interface ICustomerView : IView
    {
        CustomInitialization Initialization(Guid customerId);
    }
}
