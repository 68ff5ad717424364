/*
 * Relays customer create and update notifications between view models over the shared messaging
 * service. Each caller binds with its own subscriber object, so several listeners can hold
 * handlers at the same time, and the On methods broadcast to them. Each key uses the same sender
 * and argument types in its Subscribe, Send and Unsubscribe calls.
 */
using System;
using Velvivio.Model.Customer;
using Velvivio.Toolkit.Messaging;
using Velvivio.ViewModel.Customer.Details;

namespace Velvivio.ViewModel.Messaging.Customer
{
    public class CustomerMessagingService : ICustomerMessagingService
    {
        private readonly IMessagingService _messagingService;

        public CustomerMessagingService(IMessagingService messagingService) => 
            _messagingService = messagingService;

        public void BindCustomerCreate(object subscriber, Action<ICustomerCardViewModel, ICustomerInfo> callback)
        {
            // Removing this subscriber's earlier handler first keeps a repeated Bind from stacking
            // a second handler for the same key.
            UnbindCustomerCreated(subscriber);
            _messagingService.Subscribe<ICustomerCardViewModel, ICustomerInfo>(subscriber, "CREATE_CUSTOMER", (sender, arg) =>
            {
                // A null callback still leaves the subscription in place, so messages arrive and
                // are ignored.
                callback?.Invoke(sender, arg);
            });
        }

        public void BindCustomerUpdate(object subscriber, Action<object, ICustomerInfo> callback)
        {
            UnbindCustomerUpdated(subscriber);
            // The sender is typed as object here, and OnCustomerUpdate and UnbindCustomerUpdated
            // use object as well, so update messages are not limited to card view models.
            _messagingService.Subscribe<object, ICustomerInfo>(subscriber, "UPDATE_CUSTOMER", (sender, arg) =>
            {
                callback?.Invoke(sender, arg);
            });
        }

        public void OnCustomerCreate(ICustomerCardViewModel sender, ICustomerInfo customerCreated) =>
            _messagingService.Send(sender, "CREATE_CUSTOMER", customerCreated);

        public void OnCustomerUpdate(object sender, ICustomerInfo customerUpdated) =>
            _messagingService.Send(sender, "UPDATE_CUSTOMER", customerUpdated);
        
        private void UnbindCustomerCreated(object subscriber) =>
            _messagingService.Unsubscribe<ICustomerCardViewModel, ICustomerInfo>(subscriber, "CREATE_CUSTOMER");

        private void UnbindCustomerUpdated(object subscriber) =>
            _messagingService.Unsubscribe<object, ICustomerInfo>(subscriber, "UPDATE_CUSTOMER");
    }
}
