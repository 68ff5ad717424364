/*
 * Customer messages with both payloads as customer info models. Create callbacks receive the
 * customer card view model as sender, while update callbacks accept any object. Both bindings take
 * a subscriber object.
 */
using System;
using Velvivio.Model.Customer;
using Velvivio.ViewModel.Customer.Details;

namespace Velvivio.ViewModel.Messaging.Customer
{
    public interface ICustomerMessagingService
    {
        void BindCustomerCreate(object subscriber, Action<Velvivio.ViewModel.Customer.Details.ICustomerCardViewModel, ICustomerInfo> callback);

        void BindCustomerUpdate(object subscriber, Action<object, ICustomerInfo> callback);

        void OnCustomerCreate(Velvivio.ViewModel.Customer.Details.ICustomerCardViewModel sender, ICustomerInfo customerCreated);

        void OnCustomerUpdate(object sender, ICustomerInfo customerUpdated);
    }
}
