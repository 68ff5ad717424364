/*
 * A map view set up from one customer's information.
 */
using Velvivio.Model.Customer;

namespace Velvivio.Model.View
{
    public interface ICustomerMapView : IView
    {
        void Initialize(ICustomerInfo customerInfo);
    }
}
