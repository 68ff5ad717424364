/*
 * A customer history view set up from a customer id.
 */
using System;

namespace Velvivio.Model.View
{
    public interface ICustomerHistoryView : IView
    {
        CustomInitialization Initialization(Guid customerId);
    }
}
