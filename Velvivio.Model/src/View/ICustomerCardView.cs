/*
 * A customer card view set up from a customer id.
 */
using System;

namespace Velvivio.Model.View
{
    public interface ICustomerCardView : IView
    {
        CustomInitialization Initialization(Guid customerId);
    }
}
