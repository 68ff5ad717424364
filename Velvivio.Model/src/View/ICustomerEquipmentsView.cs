/*
 * A customer equipments view set up from a customer id.
 */
using System;

namespace Velvivio.Model.View
{
    public interface ICustomerEquipmentsView : IView
    {
        CustomInitialization Initialization(Guid customerId);
    }
}
